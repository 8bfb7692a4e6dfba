using UnityEngine;

/// <summary>
/// <para>锚点：精灵的位置是相对于这一个点的</para>
/// <para>Top：顶端</para>
/// <para>Center：中间</para>
/// <para>Bottom：底部</para>
/// </summary>
public enum Pivot
{
		/// <summary>
		/// <para>顶端</para>
		/// </summary>
		Top = 0,

		/// <summary>
		/// <para>中间</para>
		/// </summary>
		Center,

		/// <summary>
		/// <para>底部</para>
		/// </summary>
		Bottom,
};
