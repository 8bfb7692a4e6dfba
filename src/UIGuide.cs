/*
 * Places a hand marker over a target object given in MoreInfo and forwards presses and clicks on
 * the hand to that target's UIEventListener, so the target reacts as if touched directly. OnShow
 * sets the hand's facing, and Update repositions it every frame while a MoreInfo is held.
 */
using UnityEngine;

using Common;

public class UIGuide : UIBase {
    #region mb life

    protected override void Init()
    {
        base.Init();
        UIEventListener uiEvent = UIEventListener.Get(objHand);
        uiEvent.RegisterClick(OnClic);
        uiEvent.RegisterPress(OnPress);
        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();

        // A null or missing param leaves moreInfo null, and Update then leaves the hand where it
        // is.
        moreInfo = (MoreInfo)param;
        if (moreInfo != null)
        {
            GuideParam guideParam = moreInfo.ReceiveObj.GetComponent<GuideParam>();
            if (guideParam == null)
            {
                imgHand.transform.localEulerAngles = Vector3.zero;
            }
            else
            {
                // The hand is set turned half round, so every showing with GuideParam points the
                // same way.
                imgHand.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    #endregion


    #region real func

    void Update()
    {
        if (this.moreInfo != null)
        {
            // The hand follows ReceiveObj each frame; only the value (285, -70, 0) is used as a
            // fixed local position.
            if (this.moreInfo.HandLocalpos != new Vector3(285f, -70f, 0f))
            {
                // The GuideParam check is repeated each frame, so adding or removing the component
                // on the target changes the placement rule at once.
                GuideParam guideParam = this.moreInfo.ReceiveObj.GetComponent<GuideParam>();
                Vector3 pos = this.moreInfo.ReceiveObj.transform.position;
                if (guideParam == null)
                {
                    // With no GuideParam, the hand sits 0.18 right of and below the target in
                    // world units at z -1. For example, a target at (1, 1, 0) puts the hand at
                    // (1.18, 0.82, -1).
                    pos.y -= 0.18f;
                    pos.x += 0.18f;
                    pos.z = -1;
                }
                else
                {
                    // GuideParam.Pos is taken as a world position, and z is forced to 0.
                    pos = guideParam.Pos;
                    pos.z = 0f;
                }
                this.objHand.transform.position = pos;
            }
            else
            {
                // Here the position is local, unlike the world position used above.
                this.objHand.transform.localPosition = this.moreInfo.HandLocalpos;
            }
        }  
    }



    /// <summary>
    /// The press state is passed through unchanged, so the target sees both press and release.
    /// </summary>
    void OnPress(GameObject go , bool state)
    {
        if(go == objHand)
        {
            if(moreInfo.ReceiveObj != null)
            {
                UIEventListener uiEvent = moreInfo.ReceiveObj.GetComponent<UIEventListener>();
                if(uiEvent!=null)
                {
                    uiEvent.OnPress(state);
                }
            }
        }
    }

    /// <summary>
    /// A target without a UIEventListener ignores clicks on the hand.
    /// </summary>
    void OnClic(GameObject go)
    {
        if(go == objHand)
        {
            if(moreInfo.ReceiveObj!=null)
            {
                UIEventListener uiEvent = moreInfo.ReceiveObj.GetComponent<UIEventListener>();
                if(uiEvent!=null)
                {
                    uiEvent.OnClick();
                }
            }
        }
    }
    #endregion

    #region property

    [SerializeField]
    private GameObject objHand =null;

    [SerializeField]
    private UISprite imgHand = null;
    
    private MoreInfo moreInfo;
    
    /// <summary>
    /// HandLocalpos only matters when it equals (285, -70, 0); any other value makes the hand track
    /// ReceiveObj.
    /// </summary>
    public class MoreInfo
    {
        public Vector3 HandLocalpos;

        public GameObject ReceiveObj;
    }



    #endregion
}
