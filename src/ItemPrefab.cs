/*
 * Shows one item icon. SetIcon changes the sprite only when itemIcon is set but always repositions
 * uigrid, and IconName reads the current sprite name back.
 */
using UnityEngine;
using XUtility;

public class ItemPrefab : MonoBehaviour
{
    [SerializeField]
    private UIGrid uigrid;
    [SerializeField]
    private UISprite itemIcon;

    public string IconName
    {
        get
        {
            return itemIcon.spriteName;
        }
    }
    public void SetIcon(string spriteName)
    {
        if (itemIcon != null)
        {
            itemIcon.spriteName = spriteName;
        }

        uigrid.Reposition();
    }
    private void Start()
    {
    }
    private void Update()
    {
    }
}
