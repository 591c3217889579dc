namespace TELLEVAN.Windows.Forms
{
	/// <summary>
	/// 对树型列表多节点选中的父子关系选中策略，想啥时候有就啥时候加
	/// </summary>
	public enum NodeSelectedMode
	{
		Default = 0,
		AffectParent = 1,
		/// <summary>
		/// 当选择某节点状态改变的时候），影响直接子节点的状态
		/// </summary>
		AffectChildren = 2,
		/// <summary>
		/// 将影响本节点，直接父、子节点以及兄弟节点，但不影响继孙节点
		/// </summary>
		AffectAll = 3,
		/// <summary>
		/// 其他节点不能随着选中节点的变化而变化，保证只有一个有效的选择节点
		/// </summary>
		OnlyOne = 4
	}
}
