/*
 * Loads the game's data tables as LitJson documents and offers lookups into them. fn_Init reads
 * each table through LoadJsonFromFile into a public field. LoadJsonFromFile first asks the
 * ResourceManager for a .json asset and otherwise falls back to Resources under "Datas/". Tables
 * keyed by id text are read with GetTableRow or GetTableInfo, while GetTableRow_ByValue scans a
 * table by position. Callers reach the data through the static self set in Awake, and only after
 * fn_Init has run.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class JSonLoader : MonoBehaviour
{
    public static JSonLoader self;

    private string heroSkillPath = "d_hero.py.datas";
    private string heroSoldierPath = "d_soldiers.py.datas";
    private string heroEquipPath = "d_equip.py.datas";
    private string Book3_BasePath = "d_Book3_Base.py.datas";
    private string HeroLevelPath = "d_HeroLevel.py.datas";
    private string HeroAbilityPath = "d_Ability.py.datas";
    private string chargePath = "d_charge.py.datas";
    private string LocalConfigurePath = "LocalConfigure.py.datas";
    private string BaseSettingPath = "d_baseSetting.py.datas";
    private string CountryIntroducePath = "d_countryIntroduce.py.datas";
    private string QuestPath = "d_quest.py.datas";
    private string MatchRegulationPath = "d_MatchRegulation.py.datas";
    private string RankLevelPath = "d_RankLevel.py.datas";
    private string TutorialLevelPath = "d_tutorialLevel.py.datas";
    private string TutorialPath = "d_Tutorial.py.datas";
    private string IllusoryPath = "d_Illusory.py.datas";
    private string playerExpPath = "d_playerExp.py.datas";
    private string MainQuestPath = "d_MainQuest.py.datas";
    private string mapTownsPath = "d_mapTowns.py.datas";
    private string mapStatesPath = "d_mapStates.py.datas";
    private string mapAbilitiPath = "d_mapAbiliti.py.datas";
	private string heroPublishPath = "d_heroPublish.py.datas";
	private string activityQuestPath = "d_activityQuest.py.datas";

	public JsonData HeroSkillList;
    public JsonData HeroSoldierList;
    public JsonData HeroEquipList;
    public JsonData Book3_BaseList;
    public JsonData Book4_HeroStrList;
    public JsonData Book5_SoldierStrList;
    public JsonData HeroLevelList;
    /// <summary>
    /// Filled by fn_AddToHeroList from HeroLevelList and sorted ascending; duplicate levels are
    /// kept.
    /// </summary>
    public List<int> HeroLevels = new List<int>();
    public JsonData HeroAbilityList;
    public JsonData ChargeList;
    public JsonData LocalConfigureList;
    public JsonData BaseSetting;
    public JsonData CountryIntroduce;
    public JsonData Quest;
    public JsonData MatchRegulation;
    public JsonData RankLevel;
    public JsonData TutorialLevelJson;
    public JsonData TutorialJson;
    public JsonData IllusoryJson;
    public JsonData playerExpJson;
    public JsonData MainQuestJson;
    public JsonData mapTownsList;
    public JsonData mapStates;
    public JsonData mapAbiliti;
	public JsonData heroPublish;
	public JsonData activityQuest;


	void Awake()
    {
        self = this;
    }

    private void Start()
    {

    }

    /// <summary>
    /// HeroLevelList must be loaded before fn_AddToHeroList reads it. Calling this again appends to
    /// HeroLevels rather than replacing its contents.
    /// </summary>
    public void fn_Init()
    {
        HeroSkillList   = LoadJsonFromFile(heroSkillPath);
        HeroSoldierList = LoadJsonFromFile(heroSoldierPath);
        HeroEquipList   = LoadJsonFromFile(heroEquipPath);
        HeroLevelList   = LoadJsonFromFile(HeroLevelPath);
        fn_AddToHeroList(); //增加开放的武将等级List
        HeroAbilityList = LoadJsonFromFile(HeroAbilityPath);
        Book3_BaseList  = LoadJsonFromFile(Book3_BasePath);
        ChargeList      = LoadJsonFromFile(chargePath);
        LocalConfigureList = LoadJsonFromFile(LocalConfigurePath);
        BaseSetting     = LoadJsonFromFile(BaseSettingPath);
        CountryIntroduce= LoadJsonFromFile(CountryIntroducePath);
        MatchRegulation = LoadJsonFromFile(MatchRegulationPath);
        RankLevel       = LoadJsonFromFile(RankLevelPath);
        TutorialLevelJson = LoadJsonFromFile(TutorialLevelPath);
        TutorialJson      = LoadJsonFromFile(TutorialPath);
        IllusoryJson      = LoadJsonFromFile(IllusoryPath);
        playerExpJson      = LoadJsonFromFile(playerExpPath);
        Quest             = LoadJsonFromFile(QuestPath);
        MainQuestJson     = LoadJsonFromFile(MainQuestPath);
        mapTownsList = LoadJsonFromFile(mapTownsPath);
        mapStates    = LoadJsonFromFile(mapStatesPath);
        mapAbiliti   = LoadJsonFromFile(mapAbilitiPath);
		heroPublish = LoadJsonFromFile(heroPublishPath);
		activityQuest = LoadJsonFromFile(activityQuestPath);
	}

    public JsonData LoadJsonFromFile(string filePathName)
    {
        string content = "";
        JsonData jd;
        // The bundle asset is tried first. The fallback loads the same name from Resources/Datas,
        // and ToString on the loaded TextAsset yields its text.
        TextAsset ta = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager").LoadAsset<TextAsset>(filePathName,filePathName+".json");
        if (ta != null)
        {
            content = ta.text;
        }
        else
        {
            content = Resources.Load("Datas/" + filePathName).ToString();
        }

        jd = new JsonData();
        // Empty text yields a new JsonData with no content instead of a parse attempt.
        if (content != string.Empty)
        {
            jd = JsonMapper.ToObject(content);
        }

        return jd;
    }

    /// <summary>
    /// Rows are keyed by the id's decimal text, so id 12 looks up key "12"; a missing key returns
    /// null.
    /// </summary>
    public JsonData GetTableRow(JsonData Table, int id)
    {
        string str = id.ToString();
        if (Table.Contains(str))
        {
            return Table[str];
        }
        return null;
    }

    /// <summary>
    /// Linear scan of an array-shaped table that returns the first row whose field Content, as
    /// text, equals value, or null when none matches.
    /// </summary>
    public JsonData GetTableRow_ByValue(JsonData Table, string Content, string value)
    {
        for (int num = 0; num < Table.Count; num++)
        {
            JsonData tableRow = Table[num];
            if (tableRow[Content].ToString() == value)
            {
                return tableRow;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the named cell of row keyId, or a JsonData holding an empty string when the row or
    /// the field is missing, so the result is never null.
    /// </summary>
    public object GetTableInfo(JsonData Table, int keyId, string valueName)
    {
        bool complete = false;
        JsonData contentJD = new JsonData();
        string keyValue = keyId.ToString();
        if (Table.Contains(keyValue))
        {
            contentJD = Table[keyValue];
            if (contentJD.Contains(valueName))
                complete = true;
        }
        if (complete)
        {
            return contentJD[valueName];
        }
        return (JsonData)"";
    }

    public int GetLocalConfigure(string ConfigureName)
    {
        // Settings sit in row "1"; the cast requires the field to hold an integer.
        return (int)LocalConfigureList["1"][ConfigureName];
    }

    //增加开放的武将等级List
    private void fn_AddToHeroList()
    {
        // Starts at key "1" and stops at Count, so this relies on keys numbered from "1" to Count.
        for(int i = 1; i <= HeroLevelList.Count; i++)
        {
            JsonData jd = HeroLevelList[i.ToString()];
            int Lev = int.Parse(jd["Level"].ToString());
            int EffectId = int.Parse(jd["EffectId"].ToString());
            // Rows whose EffectId is 7 or 8 are left out of HeroLevels.
            if(EffectId!=7 && EffectId != 8)
            {
                HeroLevels.Add(Lev);
            }
        }

        // Sorted so the levels run ascending whatever the table order.
        HeroLevels.Sort();

        string HeroLevelsString = " -> HeroLevels:";
        for(int i=0;i< HeroLevels.Count; i++)
        {
            // Levels are appended with no separator, so this log line is only for reading.
            HeroLevelsString += HeroLevels[i];
        }
        Debug.Log(HeroLevelsString);
    }
}
