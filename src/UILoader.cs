/*
 * Stores the last awakened instance statically and activates the assigned UI object, either at
 * Awake when Launcher.CutSceneOver is true or on a later Show call.
 */
using UnityEngine;

/// <summary>
///加载UI
/// </summary>
public class UILoader : MonoBehaviour 
{



    public static UILoader Instance { get; private set; }

    [SerializeField]
    private GameObject ui;

    void Awake()
    {
        Instance = this;

        if(Launcher.CutSceneOver == true)
        {
            Show();      
        }
    }

  

    public void Show()
    {
        if (ui != null)
        {
            ui.gameObject.SetActive(true);
        }
    }
}
