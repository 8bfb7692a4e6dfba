/*
 * Fills one leaderboard row's rank, name and value labels with the given texts and colours, then
 * re-lays its grid.
 */
using UnityEngine;

public class RankPrefab : MonoBehaviour {


    #region [Field]
    [SerializeField]
    private UIGrid uigrid;
    //排名
    [SerializeField]
    private UILabel playerRank;
    //昵称
    [SerializeField]
    private UILabel playerName;
    //总星
    [SerializeField]
    private UILabel playerValue;


    #endregion
    
    #region [MonoBehaviour]
    void Start () {
	
	}
	
    void Update()
    {
	}

    #endregion

    #region [ Function ]

    /// <summary>
    /// 设置排行榜数据
    /// </summary>
    public void SetInfo(string level, UIFont fontname, Color32 levelColor,
                        string name, Color32 nameColor,
                        string value, Color32 valueColor)
    {
        // Each label is updated only when its own text is non-empty.
        if (null != playerRank && level != string.Empty)
        {
            playerRank.font = fontname;
            playerRank.text = level;
            playerRank.color = levelColor;
        }
        if (null != playerName && name != string.Empty)
        {
            playerName.text = name;
            playerName.color = nameColor;
        }
        if (null != playerValue && value != string.Empty)
        {
            playerValue.text = value;
            playerValue.color = valueColor;
        }
        uigrid.Reposition();
    }

    #endregion

}
