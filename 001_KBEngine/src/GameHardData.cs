/// <summary>
/// Fixed values shared with the game server: codes it sends and steps the client keeps in step
/// with it.
/// </summary>
public static class GameHardData
{
    /// <summary>
    /// How far one operation advances the avatar's operate id. Each side counts in steps of 2
    /// (the offensive side on odd ids, the other on even ids), so every kind of operation is 2.
    /// </summary>
    public static class OperateType
    {
        public const int MoveSoldier = 2;
        public const int UseSkill = 2;
    }

    // Stage code of a skill result: 0 failed, 1 the cast itself, 2 and up the follow-up stages.
    public enum SkillType
    {
        SuperFire = 2,
    }

    // Hero ability types 1..8 (the columns of the ability table); 8 is the move distance.
    public enum AbilityType
    {
        MOVE_DISTANCE = 8,
    }

    // Why a battle ended, as the result pushes give it.
    public enum ResultType
    {
        Normal = 0,
        HeroDie = 1,
        ExitBattle = 2,
    }

    // Sound of a notice in the notice bar (TutorialLevel.fn_PlayFX): 3 is the warning tip.
    public enum InfoType
    {
        WARM = 3,
    }

    // Answer to a request to watch a battle; the other codes are refusals.
    public enum BattleWatchOperate
    {
        Succeed = 0,
        Watching = 1,
    }

    // Why the server closes this client.
    public enum ClientKickOff
    {
        EarlyLogIn = 0,
    }
}
