/*
 * One shop card that Mall clones and fills. SetValue writes the card's sprites and labels and
 * skips any reference left unassigned. SetGrid sets the cell size along the grid's axis and then
 * repositions it. MallObject exposes the buy button, which Mall uses as the click target.
 */
using UnityEngine;

/// <summary>
/// 单个预别体 显示数据
/// </summary>
public class MallPrefab : MonoBehaviour
{
    [SerializeField]
    /// <summary>
    /// 数量图标 
    /// valueTag
    /// </summary>
    private UISprite valueTag;

    [SerializeField]
    private UILabel itemCount;
    [SerializeField]
    private UILabel itemMoney;

    [SerializeField]
    private UIGrid uiGrid;

    /// <summary>
    /// 购买
    /// </summary>
    [SerializeField]
    private UIImageButton Buy;

    [SerializeField]
    /// <summary>
    /// 折扣类型图标 
    /// discountTags
    /// </summary>
    private UISprite discountTags;

    /// <summary>
    /// Mall compares clicked objects against this, so only the buy button starts a purchase.
    /// </summary>
    public GameObject MallObject
    {
        get
        {
            return Buy.gameObject;
        }
    }

    public void SetValue(string discountTagName, string valueTagName, int count, int money)
    {
        if (discountTags != null)
        {
            discountTags.spriteName = discountTagName;
        }
       
        if (valueTag != null)
        {
            valueTag.spriteName = valueTagName;
        }


        if (itemCount != null)
        {
            // Shows the quantity with an x prefix, for example "x10" for 10.
            itemCount.text = "x" + count;
        }

        if (itemMoney != null)
        {
            itemMoney.text = "" + money;
        }
    }


    public void SetGrid(int spacing)
    {
        if (uiGrid == null)
        {
            return;
        }

        // Zero keeps the current cell size, and the grid is only repositioned.
        if (spacing != 0)
        {
            // Only the axis the grid lays out along is resized, for example cellWidth for a
            // horizontal grid.
            if (uiGrid.arrangement == UIGrid.Arrangement.Horizontal)
            {
                uiGrid.cellWidth = spacing;
            }
            else if(uiGrid.arrangement == UIGrid.Arrangement.Vertical)
            {
                uiGrid.cellHeight = spacing;
            }
        }

        uiGrid.Reposition();
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
