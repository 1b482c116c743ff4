/*
 * Switches a panel among three record lists and keeps the choice in PlayerPrefs under
 * RecordListPanel, so Start reopens the last tab. fn_ClickCurrentLabel shows one list and
 * highlights its tab, and the static self lets other code reach the instance. A cached isOpen flag
 * lets fn_isOpen capture the panel's active state, and fn_CheckOpen reapplies it once.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordLists : MonoBehaviour {
	public static RecordLists self;
	/// <summary>
	/// This starts at 0, which matches no tab, so the first call from Start always applies.
	/// </summary>
	private int CurrentLabel;
	public RectTransform Label_Record, Label_LastWeek, Label_Champion;//对战记录页签，大陆冠军页签
	public RectTransform List_Scrooll_Record, List_Scrooll_LastWeek, List_Scrooll_Champion;
	public Sprite LabSpriteHigh, LabSpriteDark;//页签选中与未选中背景框

	public bool isOpen;
	// Use this for initialization
	void Start () {
		self = this;
		fn_ClickCurrentLabel (fn_GetRecordListPanel ());
	}

	public void fn_ClickCurrentLabel(int LabelValue){
		// Clicking the tab that is already selected does nothing. A value outside 1 to 3 is stored
		// but changes no view.
		if(CurrentLabel != LabelValue ){
			CurrentLabel = LabelValue;
			switch( LabelValue ){
				case 1:
					List_Scrooll_Record.gameObject.SetActive(true);
					List_Scrooll_LastWeek.gameObject.SetActive(false);
					List_Scrooll_Champion.gameObject.SetActive (false);
					fn_SetRecordListPanel(1);
					Label_Record.GetComponent<Image>().sprite = LabSpriteHigh;
					Label_LastWeek.GetComponent<Image>().sprite = LabSpriteDark;
					Label_Champion.GetComponent<Image>().sprite = LabSpriteDark;
					// The selected tab's first child is fully opaque, and the other two dim to an
					// alpha of 0.2.
					Label_Record.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
					Label_LastWeek.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
					Label_Champion.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
				break;
				case 2:
					List_Scrooll_Record.gameObject.SetActive(false);
					List_Scrooll_LastWeek.gameObject.SetActive(true);
					List_Scrooll_Champion.gameObject.SetActive (false);
					fn_SetRecordListPanel(2);
					Label_Record.GetComponent<Image>().sprite = LabSpriteDark;
					Label_LastWeek.GetComponent<Image>().sprite = LabSpriteHigh;
					Label_Champion.GetComponent<Image>().sprite = LabSpriteDark;
					Label_Record.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
					Label_LastWeek.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
					Label_Champion.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
				break;
				case 3:
					List_Scrooll_Record.gameObject.SetActive(false);
					List_Scrooll_LastWeek.gameObject.SetActive(false);
					List_Scrooll_Champion.gameObject.SetActive (true);
					fn_SetRecordListPanel(3);
					Label_Record.GetComponent<Image>().sprite = LabSpriteDark;
					Label_LastWeek.GetComponent<Image>().sprite = LabSpriteDark;
					Label_Champion.GetComponent<Image>().sprite = LabSpriteHigh;
					Label_Record.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
					Label_LastWeek.GetChild(0).GetComponent<CanvasGroup>().alpha = .2f;
					Label_Champion.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
				break;
			}
		}
	}
	void fn_SetRecordListPanel(int panelID){
		PlayerPrefs.SetInt ("RecordListPanel", panelID);
	}
	int fn_GetRecordListPanel(){
		// PlayerPrefs returns 0 for a missing key, so on the first run tab 1 is stored and
		// returned.
		if (PlayerPrefs.GetInt ("RecordListPanel") == 0) fn_SetRecordListPanel(1);
		return PlayerPrefs.GetInt ("RecordListPanel");
	}
	#region 
	public bool fn_isOpen(){
		isOpen = this.gameObject.activeSelf;
		return isOpen;
	}
	public void fn_OpenPanel(bool onOff){
		this.gameObject.SetActive (onOff);
	}
	public void fn_CheckOpen(){
		// The panel reopens only when an earlier fn_isOpen saw it active. The flag is then
		// cleared, so this happens once.
		if (isOpen) {
			fn_OpenPanel(true);
			isOpen = false;
		}
	}
	#endregion
}
