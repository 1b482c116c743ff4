/*
 * Loads three name-part tables through the shared JSonLoader and builds random names from them.
 * Init must run before fn_GetRandomName, because the tables stay null until then.
 */
using UnityEngine;
using LitJson;
using System;

public class NameListLoder : MonoBehaviour
{
	public static NameListLoder self;
	public JsonData nameA;
	public JsonData nameB;
	public JsonData nameS;
	void Awake()
	{
		self = this;
	}
	void Start()
	{
	}
	public void Init()
	{
		DontDestroyOnLoad(transform.gameObject);
		nameA = JSonLoader.self.LoadJsonFromFile(fileNameA);
		nameB = JSonLoader.self.LoadJsonFromFile(fileNameB);
		nameS = JSonLoader.self.LoadJsonFromFile(fileNameS);
	}
	string fileNameA = @"d_name_a.py.datas";
	string fileNameB = @"d_name_b.py.datas";
	string fileNameS = @"d_name_s.py.datas";

	public string fn_GetRandomName()
	{
		// Integer Random.Range excludes its upper bound, so each index falls in 0..Count-1 of its
		// table.
		string txt1 = JSonLoader.self.GetTableInfo(nameA, UnityEngine.Random.Range(0, nameA.Count), "text").ToString();
		string txt2 = JSonLoader.self.GetTableInfo(nameB, UnityEngine.Random.Range(0, nameB.Count), "text").ToString();
		string txt3 = JSonLoader.self.GetTableInfo(nameS, UnityEngine.Random.Range(0, nameS.Count), "text").ToString();
		string Output = "";

		// A roll below 70 gives S+A+B (70%), 70-84 gives S+B (15%), and 85-99 gives A+B (15%).
		int nRandom = UnityEngine.Random.Range(0, 100);
		if (nRandom < 70)
			Output = txt3 + txt1 + txt2;
		else if (nRandom < 85)
			Output = txt3 + txt2;
		else if (nRandom < 100)
			Output = txt1 + txt2;
		int LimitNum = UI.inst.fn_GetLanguageLimitNum();
		if (LimitNum > UI.inst.LimitNum_Cn) LimitNum *= 2;
		// Names up to LimitNum+1 characters are kept, and longer ones are cut to LimitNum: with a
		// limit of 6, 7 characters stay but 8 become 6.
		if (Output.Length > LimitNum + 1)
			Output = Output.Substring(0, LimitNum);
		return Output;
	}
}
