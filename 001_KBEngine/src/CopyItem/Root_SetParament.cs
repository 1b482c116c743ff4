using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace CopyItem
{
	/// <summary>
	/// Base of the scrolling lists. The component sits on the list's view object; its first child is
	/// the scroll content, which holds copies of Ref_ItemCell, one per DictList entry that fits in the
	/// view (plus one), stacked ItemHigh apart. Scrolling moves rows from one end to the other and
	/// refills them, so CurStartPos is the DictList index shown by child 0 and child k shows entry
	/// CurStartPos + k. Subclasses return the entries from fn_Init_GetListData and fill one row in
	/// fn_SetParament.
	/// </summary>
	public class Root_SetParament : MonoBehaviour
	{
		public GameObject Ref_ItemCell;
		// A list of fixed rows holds them as a tab-separated table, one row a line; it fills
		// Array2D_Base[field,row] when the list is built.
		public TextAsset List_Base;
		public string[,] Array2D_Base;
		public List<Dictionary<string,int>> DictList=new List<Dictionary<string, int>>();

		protected int CurStartPos;
		protected JSonLoader jsonScript;
		protected GeneralResources ResScript;
		protected MainSound SoundScript;

		RectTransform ItemParent;
		float SoundInterval;
		// Time a fn_GotoListPos slide takes.
		const float GotoTime=0.3f;

		/// <summary>
		/// The scroll content, found on first use so that a subclass's own Awake can already reach it.
		/// The row template is skipped if it sits beside the content.
		/// </summary>
		protected RectTransform Scrooll_ItemParent
		{
			get
			{
				if(ItemParent==null)
				{
					int k=0;
					if(Ref_ItemCell!=null && transform.childCount>0 && transform.GetChild(0)==Ref_ItemCell.transform)
					{
						k=1;
					}
					ItemParent=transform.GetChild(k).GetComponent<RectTransform>();
				}
				return ItemParent;
			}
		}

		protected void Start()
		{
			fn_InitScripts();
		}

		protected void OnEnable()
		{
			Sub_OnEnable();
		}

		/// <summary>
		/// Called each time the list is enabled; nothing by default.
		/// </summary>
		public virtual void Sub_OnEnable()
		{
		}

		/// <summary>
		/// The entries of the list. By default one entry {"id": row} per row of Array2D_Base, or the
		/// current DictList when there is no table.
		/// </summary>
		public virtual List<Dictionary<string,int>> fn_Init_GetListData()
		{
			if(Array2D_Base==null)
			{
				return DictList;
			}
			List<Dictionary<string,int>> List=new List<Dictionary<string, int>>();
			for(int i=0;i<Array2D_Base.GetLength(1);i++)
			{
				Dictionary<string,int> Dict=new Dictionary<string, int>();
				Dict.Add("id",i);
				List.Add(Dict);
			}
			return List;
		}

		/// <summary>
		/// Fills the row showing entry i; a subclass looks the row up with fn_GetItemRect when CurItem
		/// is null.
		/// </summary>
		public virtual void fn_SetParament(int i,RectTransform CurItem=null)
		{
		}

		/// <summary>
		/// Refreshes what the list shows besides its rows; nothing by default.
		/// </summary>
		public virtual void fn_RefurbishShow()
		{
		}

		/// <summary>
		/// The sound of rows moving while scrolling; silent by default.
		/// </summary>
		public virtual void fn_PlaySound_SetParament()
		{
		}

		/// <summary>
		/// Takes the entries from fn_Init_GetListData and builds the rows again from the top.
		/// </summary>
		public void fn_SetInitParament()
		{
			fn_InitScripts();
			if(List_Base!=null)
			{
				Array2D_Base=List_LoadCopy.fn_TextListLoad(List_Base.text.Trim().Split('\n'));
			}
			DictList=fn_Init_GetListData();
			if(DictList==null)
			{
				DictList=new List<Dictionary<string, int>>();
			}
			fn_ClearAllItem();
			fn_CopyItem();
		}

		/// <summary>
		/// The row now showing entry i, or null when that entry is scrolled out of the rows.
		/// </summary>
		public RectTransform fn_GetItemRect(int i)
		{
			int ItemIndex=i-CurStartPos;
			if(ItemIndex<0 || ItemIndex>=Scrooll_ItemParent.childCount)
			{
				return null;
			}
			return Scrooll_ItemParent.GetChild(ItemIndex).GetComponent<RectTransform>();
		}

		/// <summary>
		/// Copies the template until the list has the rows it needs, then places and fills every row.
		/// </summary>
		public void fn_CopyItem()
		{
			fn_InitScripts();
			fn_SetContentSize();
			int CopyCount=fn_GetCopyCount();
			CurStartPos=Mathf.Min(CurStartPos,Mathf.Max(0,DictList.Count-CopyCount));
			while(Scrooll_ItemParent.childCount<CopyCount)
			{
				fn_NewItem(CurStartPos+Scrooll_ItemParent.childCount);
			}
			while(Scrooll_ItemParent.childCount>CopyCount)
			{
				fn_RemoveItem(Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount-1));
			}
			fn_ResetItemsPos();
			fn_RefurbishItems();
		}

		/// <summary>
		/// Removes every row and goes back to the top of the list.
		/// </summary>
		public void fn_ClearAllItem()
		{
			for(int k=Scrooll_ItemParent.childCount-1;k>=0;k--)
			{
				fn_RemoveItem(Scrooll_ItemParent.GetChild(k));
			}
			CurStartPos=0;
			fn_SetScrollPosY(0);
			fn_SetContentSize();
		}

		/// <summary>
		/// After an entry was added to DictList: grows the content and adds a row if the view has room
		/// for one more.
		/// </summary>
		public void fn_AddItem()
		{
			fn_InitScripts();
			fn_SetContentSize();
			int CopyCount=fn_GetCopyCount();
			while(Scrooll_ItemParent.childCount<CopyCount)
			{
				int i=CurStartPos+Scrooll_ItemParent.childCount;
				if(i>=DictList.Count)
				{
					break;
				}
				fn_SetParament(i,fn_NewItem(i));
			}
		}

		/// <summary>
		/// After an entry was removed from DictList: shrinks the content, drops a row the entries no
		/// longer fill, and refills the rows, as the entries after the removed one moved up.
		/// </summary>
		public void fn_CheckRemoveOneItem()
		{
			fn_InitScripts();
			fn_SetContentSize();
			int CopyCount=fn_GetCopyCount();
			while(Scrooll_ItemParent.childCount>CopyCount)
			{
				fn_RemoveItem(Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount-1));
			}
			fn_RefurbishItems();
		}

		/// <summary>
		/// Fills every row again from its entry, after the content's size and the first shown entry
		/// follow the entry count.
		/// </summary>
		public void fn_RefurbishItems()
		{
			fn_InitScripts();
			fn_SetContentSize();
			CurStartPos=Mathf.Min(CurStartPos,Mathf.Max(0,DictList.Count-Scrooll_ItemParent.childCount));
			fn_ResetItemsPos();
			for(int k=0;k<Scrooll_ItemParent.childCount;k++)
			{
				int i=CurStartPos+k;
				if(i>=DictList.Count)
				{
					break;
				}
				fn_SetParament(i,Scrooll_ItemParent.GetChild(k).GetComponent<RectTransform>());
			}
		}

		/// <summary>
		/// Follows the scroll position of the content: rows that left the view at one end go to the
		/// other end and show the entries coming in.
		/// </summary>
		public void fn_ScroollPos()
		{
			int ItemHigh=fn_GetItemHigh();
			// A view that grew since the rows were made gets its missing rows first, every row placed and filled.
			if(Scrooll_ItemParent.childCount<fn_GetCopyCount())
			{
				fn_CopyItem();
			}
			int RowCount=Scrooll_ItemParent.childCount;
			if(ItemHigh<=0 || RowCount==0)
			{
				return;
			}
			// Index of the first visible entry; it changes only after a whole row height of scroll.
			int ChangePos=(int)(Scrooll_ItemParent.anchoredPosition.y/ItemHigh);
			ChangePos=Mathf.Clamp(ChangePos,0,Mathf.Max(0,DictList.Count-RowCount));
			if(ChangePos==CurStartPos)
			{
				return;
			}
			int ChangeCount=ChangePos-CurStartPos;
			if(Mathf.Abs(ChangeCount)>=RowCount)
			{
				// A jump of a whole view or more: every row is placed and filled again.
				CurStartPos=ChangePos;
				fn_RefurbishItems();
			}
			else if(ChangeCount>0)
			{
				for(int a=0;a<ChangeCount;a++)
				{
					// The top row goes below the last one and shows the next entry.
					RectTransform BackUp_SelectedItem=Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>();
					BackUp_SelectedItem.SetAsLastSibling();
					CurStartPos++;
					int i=CurStartPos+RowCount-1;
					fn_SetItemPos(BackUp_SelectedItem,i);
					fn_SetParament(i,BackUp_SelectedItem);
				}
			}
			else
			{
				for(int a=0;a<-ChangeCount;a++)
				{
					// The bottom row goes above the first one and shows the entry before it.
					RectTransform BackUp_SelectedItem=Scrooll_ItemParent.GetChild(RowCount-1).GetComponent<RectTransform>();
					BackUp_SelectedItem.SetAsFirstSibling();
					CurStartPos--;
					fn_SetItemPos(BackUp_SelectedItem,CurStartPos);
					fn_SetParament(CurStartPos,BackUp_SelectedItem);
				}
			}

			// The scroll sound plays at most once per 0.1 seconds.
			if(Time.time-SoundInterval>0.1f)
			{
				fn_PlaySound_SetParament();
				SoundInterval=Time.time;
			}
		}

		/// <summary>
		/// Scrolls so that entry ListPos is at the top, as far as the content allows; with isMove the
		/// content slides there, otherwise it jumps.
		/// </summary>
		public void fn_GotoListPos(int ListPos,bool isMove)
		{
			int ItemHigh=fn_GetItemHigh();
			float MaxPosY=Mathf.Max(0,ItemHigh*DictList.Count-fn_GetViewHigh());
			float PosY=Mathf.Clamp(ItemHigh*ListPos,0,MaxPosY);
			StopCoroutine("IE_GotoListPos");
			if(isMove && gameObject.activeInHierarchy)
			{
				StartCoroutine("IE_GotoListPos",PosY);
			}
			else
			{
				fn_SetScrollPosY(PosY);
				fn_ScroollPos();
			}
		}

		IEnumerator IE_GotoListPos(float PosY)
		{
			float Speed=Mathf.Abs(PosY-Scrooll_ItemParent.anchoredPosition.y)/GotoTime;
			while(Scrooll_ItemParent.anchoredPosition.y!=PosY)
			{
				fn_SetScrollPosY(Mathf.MoveTowards(Scrooll_ItemParent.anchoredPosition.y,PosY,Speed*Time.deltaTime));
				fn_ScroollPos();
				yield return null;
			}
		}

		/// <summary>
		/// Lets the player scroll the list, or stops it.
		/// </summary>
		public void fn_SetScrollEnabled(bool Enable)
		{
			ScrollRect Scroll=GetComponent<ScrollRect>();
			if(Scroll)
			{
				Scroll.enabled=Enable;
			}
		}

		/// <summary>
		/// Shows an entry's number, three digits wide.
		/// </summary>
		public void fn_SetNum(Text NumText,int Num)
		{
			NumText.text=Num.ToString("000");
		}

		void fn_InitScripts()
		{
			if(jsonScript==null)
			{
				jsonScript=JSonLoader.self;
			}
			if(ResScript==null)
			{
				ResScript=GeneralResources.self;
			}
			if(SoundScript==null)
			{
				SoundScript=MainSound.self;
			}
		}

		int fn_GetItemHigh()
		{
			if(Ref_ItemCell==null)
			{
				return 0;
			}
			return (int)Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y;
		}

		float fn_GetViewHigh()
		{
			return GetComponent<RectTransform>().sizeDelta.y;
		}

		/// <summary>
		/// Rows needed: enough to cover the view plus one, so a partly visible row at each edge is
		/// covered, and never more than there are entries. Without a known row or view height every
		/// entry gets its own row.
		/// </summary>
		int fn_GetCopyCount()
		{
			int ItemHigh=fn_GetItemHigh();
			float ViewHigh=fn_GetViewHigh();
			if(ItemHigh<=0 || ViewHigh<=0)
			{
				return DictList.Count;
			}
			return Mathf.Min(DictList.Count,Mathf.CeilToInt(ViewHigh/ItemHigh)+1);
		}

		// Content height is row height times entry count, so the scroll range matches the data even
		// though rows are recycled.
		void fn_SetContentSize()
		{
			Scrooll_ItemParent.sizeDelta=new Vector2(Scrooll_ItemParent.sizeDelta.x,fn_GetItemHigh()*DictList.Count);
		}

		void fn_SetScrollPosY(float PosY)
		{
			Scrooll_ItemParent.anchoredPosition=new Vector2(Scrooll_ItemParent.anchoredPosition.x,PosY);
		}

		void fn_SetItemPos(RectTransform Item,int i)
		{
			Item.anchoredPosition=new Vector2(0,-fn_GetItemHigh()*i);
		}

		void fn_ResetItemsPos()
		{
			for(int k=0;k<Scrooll_ItemParent.childCount;k++)
			{
				fn_SetItemPos(Scrooll_ItemParent.GetChild(k).GetComponent<RectTransform>(),CurStartPos+k);
			}
		}

		RectTransform fn_NewItem(int i)
		{
			RectTransform CopyTemp=Instantiate(Ref_ItemCell).GetComponent<RectTransform>();
			CopyTemp.SetParent(Scrooll_ItemParent);
			CopyTemp.localScale=Vector3.one;
			// Rows are recycled while scrolling, so the number is the entry's unless a row beside it has it.
			int n=i;
			for(int k=0;k<Scrooll_ItemParent.childCount;k++)
			{
				if(Scrooll_ItemParent.GetChild(k).name==Ref_ItemCell.name+"_"+n)
				{
					n++;
					k=-1;
				}
			}
			CopyTemp.name=Ref_ItemCell.name+"_"+n;
			CopyTemp.gameObject.SetActive(true);
			fn_SetItemPos(CopyTemp,i);
			return CopyTemp;
		}

		// The row leaves the content at once, so childCount is right straight away; Destroy itself
		// only takes effect at the end of the frame.
		void fn_RemoveItem(Transform Item)
		{
			Item.SetParent(null);
			Destroy(Item.gameObject);
		}
	}
}
