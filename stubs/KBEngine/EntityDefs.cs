// Stand-in for the game server's entity definition: the type of each Avatar property the client
// reads, so that a value the server sets is boxed as the exact type the game unboxes it to.
// A property not named here keeps the type its value is given in (see GameServer).
using System;
using System.Collections.Generic;

namespace KBEngine
{
	public static class EntityDefs
	{
		public static readonly Dictionary<string, Type> Avatar = new Dictionary<string, Type>
		{
			{ "name", typeof(string) },
			{ "nameB", typeof(string) },
			{ "UID", typeof(ulong) },
			{ "state", typeof(int) },
			{ "spaceType", typeof(int) },
			{ "AIStatus", typeof(int) },
			{ "isRobot", typeof(byte) },
			{ "inBattle", typeof(byte) },
			{ "tutorialID", typeof(int) },
			{ "copper", typeof(int) },
			{ "gold", typeof(int) },
			{ "playerExp", typeof(int) },
			{ "currSalary", typeof(int) },
			{ "noviceSalary", typeof(int) },
			{ "mainQuestID", typeof(uint) },
			{ "mainQuestRate", typeof(uint) },
			{ "heroID", typeof(int) },
			{ "heroIDB", typeof(int) },
			{ "equipID", typeof(int) },
			{ "heroLevel", typeof(int) },
			{ "heroMaxHp", typeof(int) },
			{ "heroMN", typeof(int) },
			{ "heroSkillUseRemain", typeof(int) },
			{ "heroAbilitiesCell", typeof(List<object>) },
			{ "skillCoolDown", typeof(int) },
			{ "callForHelpUsed", typeof(int) },
			{ "reserveSpare", typeof(int) },
			{ "reserveSpareUsed", typeof(int) },
			{ "scoreRatio", typeof(int) },
			{ "winCount", typeof(int) },
			{ "winCountC", typeof(int) },
			{ "maxComboWin", typeof(int) },
			{ "ladderBattleNum", typeof(int) },
			{ "abilityBookBuyTimesRemain", typeof(int) },
			{ "levelUpBookBuyTimesRemain", typeof(int) },
			{ "lastTakeResetTimestamp", typeof(uint) },
			{ "lastWatchAddTimestamp", typeof(uint) },
			{ "challengeDivision", typeof(int) },
			{ "challengeWinCount", typeof(int) },
			{ "challengeLoseCount", typeof(int) },
			{ "challengeFightCount", typeof(uint) },
			{ "challengeOnlineAccTime", typeof(uint) },
			{ "illusoryHP", typeof(int) },
			{ "illusoryMaxHP", typeof(int) },
			{ "illusoryHPFragment", typeof(int) },
			{ "illusoryLevel", typeof(int) },
			{ "illusoryPower", typeof(int) },
			{ "illusoryUnlockValue", typeof(int) },
			{ "illusoryChickenbloodUsed", typeof(int) },
			{ "expeditionHP", typeof(int) },
			{ "expeditionExp", typeof(int) },
			{ "expeditionLevel", typeof(int) },
			{ "expeditionGrowPoint", typeof(int) },
			{ "expeditionWinCount", typeof(int) },
		};

		// the value a defined property holds before the server sets it
		public static object DefaultOf(Type t)
		{
			if (t == typeof(string)) return "";
			if (t == typeof(List<object>)) return new List<object>();
			if (t == typeof(Dictionary<string, object>)) return new Dictionary<string, object>();
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}
	}
}
