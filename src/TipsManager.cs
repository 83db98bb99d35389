/*
 * Reusable confirmation dialog. InitTips sets the message, optional button images and the
 * OK/Cancel callbacks, and ShowTips scales the dialog in or out and toggles the shared tips mask.
 * Either button runs its stored callback, if any, and then hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
public class TipsManager : MonoBehaviour {
	

	static public string backToHomePage ="Are you sure to go back to home page ?";
    static public string backToSelectPage = "Are you sure to go back to select page ?";
    static public string reset = "Are you want to reset your food ?";

	public Text txtDes;
	public Button btnOK,btnCancel;

    UnityAction _OK, _Cancel;

	void Start () {
	
	}
	
	public void InitTips(string des,Image imgOK,Image imgCancel,UnityAction OK = null,UnityAction Cancel = null)
	{
		txtDes.text = des;


        // A null image keeps the button's current image.
        if (imgOK)
        {
            btnOK.image = imgOK;
        }

        if (imgCancel)
        {
            btnCancel.image = imgCancel;
        }

        _OK = OK;
        _Cancel = Cancel;
    }

	/// <summary>
	/// The default is false, so ShowTips() with no argument hides the dialog.
	/// </summary>
	public void ShowTips(bool show = false)
	{
        Vector2 scale = show ? Vector2.one : Vector2.zero;
        transform.DOScale(scale, 0.15f);

        MakeFoodsMgr.instnce.tipsMask.gameObject.SetActive(show);

        

    }
	
	public void BtnEvent_OK()
	{
        if (_OK != null)
            _OK();

        ShowTips(false);
    }

    public void BtnEvent_Cancel()
    {
        if (_Cancel != null)
            _Cancel();

        ShowTips(false);
    }
}
