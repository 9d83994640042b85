using System.Windows;

// The theme resources (Themes/Generic.xaml) are in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
