/*
 * Declares CheckCodeCreator in System.Text.CheckCode as a class with no members.
 */
using System.Windows.Media.Effects;
using System.Drawing.Drawing2D;
/// <summary>
/// 验证码生成器
/// </summary>
namespace System.Text.CheckCode
{
    public class CheckCodeCreator
    {


    }
}
