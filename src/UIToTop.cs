/*
 * Shows a name, passed as the show parameter, in a label that rises from the local origin and then
 * hides. OnShow clears and hides the label, InitData fills it and activates it at zero, and Update
 * moves it each frame.
 */
using UnityEngine;

public class UIToTop : UIBase
{
    [SerializeField]
    private UILabel toTopText;

    public class ReceiveInfo
    {
        public string Name;
    }

    private ReceiveInfo receiveInfo;

    private bool isLoop = false;

    Vector3 topTextPos = Vector3.zero;
    

    protected override void Init()
    {
        base.Init();
    }

    protected override void OnShow()
    {
        base.OnShow();

        isLoop = true;

        // The cast needs param to be a ReceiveInfo or null; with null, InitData leaves the label
        // hidden.
        receiveInfo = (ReceiveInfo)param;
        if (null != toTopText)
        {
            toTopText.text = string.Empty;
            XUtility.Helper.SetActive(toTopText.gameObject, false);
        }

        InitData();
    }

    protected override void OnClose()
    {
        receiveInfo = null;

        base.OnClose();
    }

    void Update()
    {
        if (isLoop && toTopText.gameObject.activeSelf)
        {
            // At 140 units per second from zero, y passes 150 after about 1.07 seconds, then the
            // loop stops and the label hides.
            if(toTopText.transform.localPosition.y <= 150)
            {
                topTextPos.y += Time.deltaTime*140.0f;
                toTopText.transform.localPosition = topTextPos;
            }
            else
            {
                isLoop = false;
                XUtility.Helper.SetActive(toTopText.gameObject, false);
            }
        }
    }

    void InitData()
    {
        if (null != receiveInfo && null != toTopText)
        {
            toTopText.text = receiveInfo.Name;

            topTextPos = Vector3.zero;
            toTopText.transform.localPosition = topTextPos;
            XUtility.Helper.SetActive(toTopText.gameObject, true);
        }
    }

}
