using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// A custom step of a tree node drag (dragged node, target node, options, event); returning
    /// true cancels the drag.
    /// </summary>
    public delegate bool TreeNodeDrapDropCustomProcessHandler(TreeNode draggedNode, TreeNode targetNode, TreeNodeDragDropOptions options, DragEventArgs e);

    /// <summary>
    /// Called once a tree node has been dropped.
    /// </summary>
    public delegate void TreeNodeDrapDropCompletedEventHandler(TreeNode draggedNode, TreeNode targetNode, TreeNodeDragDropOptions options);

    /// <summary>
    /// 定义一个类，用于保存有关拖放目标相关的选项
    /// </summary>
    public class TreeNodeDragDropOptions
    {
        /// <summary>
        /// <see cref="TreeNodeDragDropOptions"/> 的构造函数。
        /// </summary>
        public TreeNodeDragDropOptions()
        {
            // These defaults must match the DefaultValue attributes below, or the designer
            // serializes and resets them wrongly.
            AllowCrossLevel = AllowCrossControl = AllowRootDrag = AltAsMoveModeSwitcher = ExpandAfterMovingAsChild = true;
            MoveAsChild = false;
            // By default every effect is permitted. A plain drag moves the node and Ctrl makes it
            // copy.
            AllowedDragEffects = DragDropEffects.All;
            PrimaryDragEffect = DragDropEffects.Move;
            CtrlPressedDragEffect = DragDropEffects.Copy;
        }
        /// <summary>
        /// 获取或设置一个值，该值指示在拖放节点时，是否允许在不同的级别之间进行拖放操作。默认值为 true，即允许用户在不同的级别之间拖放节点。
        /// </summary>
        [DefaultValue(true)]
        public bool AllowCrossLevel { get; set; }
        /// <summary>
        /// 获取或设置一个值，该值指示是否允许在不同的树形控件之间进行拖放操作。默认值为 true。
        /// </summary>
        [DefaultValue(true)]
        public bool AllowCrossControl { get; set; }
        /// <summary>
        /// 获取或设置一个值，该值指示用户是否可以拖动顶级节点。默认值为 true。
        /// </summary>
        [DefaultValue(true)]
        public bool AllowRootDrag { get; set; }
        /// <summary>
        /// 指示默认情况下移动的节点是否应该作为目标节点的子节点。默认值为 false。
        /// </summary>
        [DefaultValue(false)]
        public bool MoveAsChild { get; set; }
        /// <summary>
        /// 获取或设置一个值，该值指示是否使用按下 Alt 键切换 MoveAsChild 属性的方式。默认值为 true。
        /// </summary>
        [DefaultValue(true)]
        public bool AltAsMoveModeSwitcher { get; set; }
        /// <summary>
        /// 获取或设置一个值，该值指示是否在移动节点时强制将目标节点展开。默认值为 true。
        /// </summary>
        [DefaultValue(true)]
        public bool ExpandAfterMovingAsChild { get; set; }
        /// <summary>
        /// 获取或设置树形控件支持的拖放操作的效果
        /// </summary>
        public DragDropEffects AllowedDragEffects { get; set; }
        /// <summary>
        /// 表示节点拖放操作的主要效果类型。
        /// 默认情况下，Tag为null的节点提供的拖放效果为移动，Tag不为null的节点则是复制。如果设置了用户按住Ctrl键情况下的额外拖放效果，
        /// 则不管节点的Tag是否为null，都使用此属性表示的效果。
        /// </summary>
        public DragDropEffects PrimaryDragEffect { get; set; }
        /// <summary>
        /// 表示用于用户按住Ctrl键时拖放操作的效果
        /// </summary>
        public DragDropEffects CtrlPressedDragEffect { get; set; }
        /// <summary>
        /// 表示用于发生拖动事件时的自定义处理方法。
        /// 在拖动事件发生的整个过程中，都会调用此方法。如果返回true，则拖放将被取消。
        /// 在拖放开始或者鼠标经过树形控件中节点的时候，可以使用此方法对节点的外观及其它状态进行调整，
        /// 以指示用户拖放操作的状态。
        /// </summary>
        public TreeNodeDrapDropCustomProcessHandler CustomDragEffectProcess { get; set; }
        /// <summary>
        /// 表示在拖放过程中将节点放下时用于用户自定义的处理程序，
        /// 此方法的验证结果将不会影响拖放操作正确性。
        /// </summary>
        public TreeNodeDrapDropCustomProcessHandler CustomDropProcess { get; set; }

        /// <summary>
        /// 表示拖放操作已经完成时要被调用的处理程序
        /// </summary>
        public event TreeNodeDrapDropCompletedEventHandler DropCompleted;

        /// <summary>
        /// Internal, so only code in this assembly raises DropCompleted.
        /// </summary>
        internal void OnDropCompleted(TreeNode draggedNode, TreeNode targetNode)
        {
            // Passes this options object as the third argument. With no subscribers the call does
            // nothing.
            if (DropCompleted != null)
                DropCompleted(draggedNode, targetNode, this);
        }
    }
}
