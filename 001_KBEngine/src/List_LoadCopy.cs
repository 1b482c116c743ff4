/*
 * Shows a long list with only ListHeight_Count+1 item copies and recycles them as the content
 * scrolls. fn_SetInitListParament must come after Start, because it needs SetScript and the copy
 * count, and it sizes the content and creates the copies. fn_ScroollPos, called as the list
 * scrolls, moves the copy that leaves one edge to the other edge and refills it through
 * Root_SetParament.fn_SetParament with its new data index. CurStartPos and CurEndPos track which
 * data rows the copies show.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CopyItem;

public class List_LoadCopy:MonoBehaviour
{
	public TextAsset List_Base;
	RectTransform Scrooll_ItemParent;
	public GameObject Ref_ItemCell;
	public string[,] Array2D_Base;
	int LenghtCount;
	int ItemHigh;

	public int ListHeight_Count;
	public int Gap ;
	int CopyCount_ZhuJian;
	int CurStartPos;
	int CurEndPos;
	Root_SetParament SetScript;
	int ChangePos;
	int BackPosY;
	float SoundInterval;
	public List<Dictionary<string,int>> DictList=new List<Dictionary<string, int>>();

	void Awake()
	{
		// Row pitch is the cell height plus Gap; for example, 80 + 10 = 90.
		ItemHigh=(int)Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y+Gap;
		Scrooll_ItemParent=transform.GetChild(0).GetComponent<RectTransform>();
	}

	// Use this for initialization
	void Start ()
	{
		SetScript=GetComponent<Root_SetParament>();
		// One copy more than the visible row count, so the rows at both edges stay filled while a
		// row is only partly scrolled into view.
		CopyCount_ZhuJian=ListHeight_Count+1;
		CurEndPos=CopyCount_ZhuJian-1;
	}

	public void fn_SetInitListParament(List<Dictionary<string,int>> List)
	{
		DictList=List;
		LenghtCount=DictList.Count;
		// Content height covers every data row, so the scroll range matches the data; for example,
		// 20 rows × 90 gives 1800.
		Scrooll_ItemParent.sizeDelta=new Vector2(Scrooll_ItemParent.sizeDelta.x,ItemHigh*LenghtCount);
		fn_CopyItem(Scrooll_ItemParent,Ref_ItemCell);
	}

	/// <summary>
	/// Splits each line on tabs into a [column, row] array, taking the column count from the first
	/// line; lines of length 1 or less are left as null entries.
	/// </summary>
	internal static string[,] fn_TextListLoad(string[] Array_Base)
	{
		int LenghtOne=Array_Base[0].Split('\t').Length;
		string[,] Array2D_Text=new string[LenghtOne,Array_Base.Length];
		for(int i=0;i< Array_Base.Length;i++)
		{
			if(Array_Base[i].Length >1)
			{ 
				string[] tempArr=Array_Base[i].Split('\t');
				for(int k=0;k<LenghtOne;k++)
				{
					Array2D_Text[k,i]=tempArr[k];
				}
			}
		}
		return Array2D_Text;
	}

	void fn_CopyItem(RectTransform parent,GameObject RefItem)
	{
		// Creates no more copies than there are data rows.
		for(int i=0;i<Mathf.Min(DictList.Count,CopyCount_ZhuJian);i++)
		{
			RectTransform CopyTemp=Instantiate(RefItem).GetComponent<RectTransform>();
            CopyTemp.SetParent(parent);
			CopyTemp.localScale=Vector3.one;
			// Each copy sits ItemHigh below the one before it, lowered by half the Gap.
			CopyTemp.localPosition=new Vector3(0,-ItemHigh*i-Gap/2,0);
			CopyTemp.name=RefItem.name+"_"+i;
			SetScript.fn_SetParament(i,CopyTemp);
		}
	}

	public void fn_ScroollPos()
	{
		// Index of the top visible row; for example, a scroll offset of 200 with ItemHigh 90 gives
		// 2, and the body runs only when this changes.
		ChangePos=(int)(Scrooll_ItemParent.anchoredPosition.y/ItemHigh);
		if(ChangePos!=BackPosY)
		{
			int ChangeCount=ChangePos-BackPosY;
			// Scrolling down moves the first sibling below the last one and fills it with the row
			// after CurEndPos. Past the end of the data, its children are hidden instead.
			if(ChangeCount>0)
			{
				for(int i=0;i<Mathf.Abs(ChangeCount);i++)
				{
					float PosY= Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount-1).GetComponent<RectTransform>().anchoredPosition.y-ItemHigh;
					RectTransform BackUp_SelectedItem=Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>();
					BackUp_SelectedItem.SetAsLastSibling();
					BackUp_SelectedItem.anchoredPosition=new Vector2(0,PosY);
					CurStartPos++;
					CurEndPos++;
					if(CurEndPos<LenghtCount)
					{
						SetScript.fn_SetParament(CurEndPos,BackUp_SelectedItem);
					}
					else
					{
						for(int a=0;a<BackUp_SelectedItem.childCount;a++)
						{
							BackUp_SelectedItem.GetChild(a).gameObject.SetActive(false);
						}
					}
					
				}
			}
			else
			{
				// Scrolling up moves the last sibling above the first. If that copy was past the
				// end of the data, its children are shown again before it is filled with the new
				// CurStartPos row.
				for(int i=0;i<Mathf.Abs(ChangeCount);i++)
				{
					float PosY= Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y+ItemHigh;
					RectTransform BackUp_SelectedItem=Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount-1).GetComponent<RectTransform>();
					BackUp_SelectedItem.SetAsFirstSibling();
					BackUp_SelectedItem.anchoredPosition=new Vector2(0,PosY);
					if(CurEndPos>=LenghtCount)
					{
						for(int a=0;a<BackUp_SelectedItem.childCount;a++)
						{
							BackUp_SelectedItem.GetChild(a).gameObject.SetActive(true);
						}
					}
					CurStartPos--;
					CurEndPos--;
					SetScript.fn_SetParament(CurStartPos,BackUp_SelectedItem);
				}
			}

			// Limits the scroll sound to at most once every 0.1 s.
			if(Time.time-SoundInterval>0.1f)
			{
				SetScript.fn_PlaySound_SetParament();
				SoundInterval=Time.time;
			}

			BackPosY=ChangePos;
		}
	}

	/// <summary>
	/// Writes the tab-separated fields into row UpdateIndex of Array2D_Base, which must already be
	/// set. If the row is on screen, the matching copy is refreshed; sibling order follows row
	/// order, so for example row 7 with CurStartPos 5 is child 2.
	/// </summary>
	public void fn_UpdateItem(int UpdateIndex,string UpdateArray)
	{
		string[] tempArr=UpdateArray.Split('\t');
		for(int i=0;i<tempArr.Length;i++)
		{
			Array2D_Base[i,UpdateIndex]=tempArr[i];
		}

		int ItemIndex=UpdateIndex-CurStartPos;
		if(UpdateIndex>=CurStartPos && UpdateIndex<= CurEndPos)
		{
			SetScript.fn_SetParament(UpdateIndex,Scrooll_ItemParent.GetChild(ItemIndex).GetComponent<RectTransform>());
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
