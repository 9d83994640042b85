using System.Windows;

// The theme resources (Themes/Generic.xaml) are in this assembly. Built on Windows only: Mono
// has no PresentationFramework, and an assembly attribute it cannot load makes every
// ResourceManager of this assembly fail there, while WPF never runs under it.
#if WINDOWS_THEME
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
