using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
namespace System.Windows.Resources.Libraries
{
	/// <summary>
	/// Access the templates defined in <see cref="ContentTemplateLibrary"/>.
	/// </summary>
	public class ContentTemplates
	{
		/// <summary>
		/// Gets the key that represents the template of Image with Text.
		/// </summary>
		public static ComponentResourceKey TextedImageKey
		{
			// A new key is made on each call. Keys compare by type and id, so they match the
			// library's resources.
			get { return new ComponentResourceKey(typeof(ContentTemplates), "TextedImage"); }
		}
		/// <summary>
		/// Gets the key that represents the template of Arrow.
		/// </summary>
		public static ComponentResourceKey ArrowKey
		{
			get { return new ComponentResourceKey(typeof(ContentTemplates), "Arrow"); }
		}
	}
}
