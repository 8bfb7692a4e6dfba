/*
 * A purchase confirmation dialog that reports the user's choice through the SetProperty passed as
 * its show parameter. Buy calls Fun(true), Next calls Fun(false), and Close calls neither. Each
 * button closes the dialog and resets the first mask layer.
 */
using UnityEngine;
using Common;
using XUtility;

public class UIBuyRmb : UIBase
{
	#region mb life

	protected override void Init()
	{
		base.Init();
		UIEventListener.Get(btnNext.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(btnBuy.gameObject).RegisterClick(OnClick);
		UIEventListener.Get(btnClose.gameObject).RegisterClick(OnClick);

		Close();
	}

	protected override void OnShow()
	{
		base.OnShow();

		// The caller must show this panel with a SetProperty, since the buy and next buttons call
		// its Fun.
		property = (SetProperty)this.param;
	}

	protected override void OnClose()
	{
		property = null;
		base.OnClose();
	}
	#endregion

	#region logic value
	void OnClick(GameObject obj)
	{
		if (obj == btnNext.gameObject)
		{
			// Fun runs before Close, because OnClose clears property.
			property.Fun(false);
			Close();
			UIMask.Instance.ResetFirstMask(true);
			return;
		}
		if (obj == btnBuy.gameObject)
		{
			property.Fun(true);
			Close();
			UIMask.Instance.ResetFirstMask(true);
			return;
		}
		// The close button dismisses the dialog without reporting any choice.
		if (obj == btnClose.gameObject)
		{
			Close();
			UIMask.Instance.ResetFirstMask(true);
		}
	}
	#endregion


	#region property
    public class SetProperty
    {
        public CustomerAction<bool> Fun;
    }
	[SerializeField]
	private UIImageButton btnNext;
	[SerializeField]
	private UIImageButton btnBuy;
	[SerializeField]
	private UIImageButton btnClose;

	private SetProperty property;
	#endregion

}
