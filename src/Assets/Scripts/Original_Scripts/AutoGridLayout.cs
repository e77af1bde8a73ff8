/*
 * Makes a Unity grid layout resize its cells to fill its own rect whenever horizontal layout input
 * is calculated. The inspector fixes either the column or the row count, and the other count comes
 * from the child count rounded up. Cell width and height are what remains of the rect after
 * spacing and padding, divided by those counts.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu ("Layout/Auto Grid Layout Group", 152)]
[ExecuteInEditMode()]
public class AutoGridLayout : GridLayoutGroup {

	[SerializeField]
	private bool m_IsColumn = false; //false是row，true是column
	[SerializeField]
	private int m_Column = 1;
	[SerializeField]
	private int m_Row = 1;

	public override void CalculateLayoutInputHorizontal ()
	{
		base.CalculateLayoutInputHorizontal ();
		float total_row = -1f, total_column = -1f;
		if(this.m_IsColumn)//column固定时
		{
			total_column = m_Column;
			if (total_column <= 0f)
				total_column = 1f;

			//可容纳的总row数(child数量÷column数 向上取整)
			total_row = Mathf.CeilToInt (this.transform.childCount / (total_column));
		}
		else
		{
			total_row = m_Row;
			if (total_row <= 0f)
				total_row = 1f;

			//可容纳的总column数(child数量÷row数 向上取整)
			total_column = Mathf.CeilToInt (this.transform.childCount / (total_row));
		}

		//-------带入算式求子物件宽高-------
		//子物件高 =（自己的高度 - （可容纳的row数- 1）* 间距y - （上边距padding + 下边距padding））/可容纳的row数
		float cellHeight = (this.rectTransform.rect.height - ((total_row - 1) * this.spacing.y) 
		                    - (this.padding.top + this.padding.bottom)) / total_row;
		
		//子物件宽 =（自己的宽度 - （可容纳的column数- 1）* 间距x - （右边距padding + 左边距padding））/可容纳的column数
		float cellWidth = (this.rectTransform.rect.width - ((total_column - 1) * this.spacing.x) 
		                   - (this.padding.right + this.padding.left)) / total_column;

        Vector2 tempCellSize = new Vector2 (cellWidth, cellHeight);
        cellSize = tempCellSize;
	}
}
