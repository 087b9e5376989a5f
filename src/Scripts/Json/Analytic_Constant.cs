/// <summary>
/// Declares shared string constants and enums with no methods or state of their own. Enum members
/// without an explicit value are numbered from zero, or from the previous explicit value, in
/// declaration order. Inserting or reordering members therefore shifts the number of every later
/// member. The two structs hold only const strings, which the compiler copies into each place that
/// reads them.
/// </summary>
public struct ANALYTIC_STRING
{
    public const string Session_ID = "Session_ID";
    public const string Session_Duration = "Session_Duration";
    public const string Play_Duration = "Play_Duration";
    public const string Total_Time = "Total_Time";
    public const string User_Properties = "User_Properties";
}

/// <summary>
/// Members take the values 0 through 5 in order, from request to showfailed.
/// </summary>
public enum Click_Show
{
    request,
    click,
    show,
    finish,
    loadfailed,
    showfailed
}
    
/// <summary>
/// Numbered from 0 in declaration order, so Start is 0 and SONG_CONTINUE, the 63rd member, is 62.
/// Adding new members at the end keeps existing numbers.
/// </summary>
public enum FIRE_EVENT
{
    Start,
    Play,
    Continue,
    Finish,
    Button_Menu,
    Button_FreeVideo,
    Button_Share,
    Button_Tips,
    Button_Replay,
    Button_DailyReward,
    Button_Shop,
    Button_Settings,
    Button_Rate_Us,
    Button_Remove_Ads,
    Wrong_Play,
    Wrong_Play_Fixed,
    First_Open_Game,
    DailyReward_1,
    DailyReward_2,
    DailyReward_3,
    DailyReward_4,
    DailyReward_5,
    Change_Language,
    Change_Theme,
    Change_Ball,
    VideoNoneSkipable_Attempt,
    VideoNoneSkipable_Play,
    VideoNoneSkipable_Finish,
    VideoNoneSkipable_Loaded,
    VideoNoneSkipable_LoadFailed,
    VideoSkipable_Attempt,
    VideoSkipable_Play,
    VideoSkipable_Finish,
    PreviewSong,
    Facebook_Login,
    Facebook_Share,
    Friend_Rank_View,
    Global_Rank_View,
    Notifications_Click,
    LocalSong,
    LocalSong_Add,
    LocalSong_Remove,
    Join_Easter_Event,
    Change_Adn,
    FreeVideo_AutoOpen,
    FreeVideo_Click_Normal,
    FreeVideo_Click_Force,
    BannerAds_Show,
    BannerAds_Loaded,
    BannerAds_LoadFailed,
    Button_LeaderBoardHome,
    Button_LeaderBoardResult,
    fullads_game_request,
    fullads_game_cached,
    SongAchievement,
    SongAchievement_Play,
    SongAchievement_Skip,
    CLICK_FREEGIFT_SHOW,
    CLICK_FREEGIFT_FREE,
    Level_Complete,
    Level_Skip_Play_Next,
    Level_Skip_Continue,
    SONG_CONTINUE

}

public enum FREEVIDEO_TYPE
{
    SONG,
    BALL,
    THEME,
    DIAMOND,
    HOURLY
}

/// <summary>
/// NONE sits in the middle with the value 8, so it is not the default; default(Income_Type) is IAP,
/// 0.
/// </summary>
public enum Income_Type
{
    IAP,
    PLAY,
    VIDEO,
    VIDEO_X2,
    ACHIEVEMENT,
    SHARE,
    SHARING,
    DAILY_GIFT,
    NONE, 
    HOURLY_GIFT,
    COLLECT_DIAMOND,
    COLLECT_STARS,
    LUCKY_SPIN
}

public enum JUMP_TYPE
{
    NORMAL,
    HYPER,
    DROP
    
}

public enum SONG_STATUS
{
    song_fail,
    song_start,
    song_result
}
    
public enum BackgroundLineState
{
    NONE,
    PERFECT
}
    
/// <summary>
/// LOGIN_1ST is pinned to 1, so the rest run 2 through 22, ending with HIGHEST_SCORE at 22. Zero,
/// the default of an unset field, matches no member.
/// </summary>
public enum AchievementType
{
    LOGIN_1ST = 1,
    SCORE_100,
    SCORE_250,
    SCORE_500,
    SCORE_1000,
    STARS_1,
    STARS_10,
    STARS_ALL,
    UNLOCK_SONG_5,
    UNLOCK_SONG_10,
    UNLOCK_SONG_ALL,
    PERFECT_10,
    UNLOCK_BALL_5,
    UNLOCK_BALL_10,
    UNLOCK_BALL_ALL,
    UNLOCK_THEME_2,
    UNLOCK_THEME_ALL,
    RETRY_50,
    RETRY_100,
    REVIVE_20,
    REVIVE_50,
    HIGHEST_SCORE
}
    
/// <summary>
/// Values are NONE 0, UNLOCK 1, RECEIVED 2 and LOCK 3, so a numeric comparison places LOCK after
/// RECEIVED.
/// </summary>
public enum AchievementStatus
{
    NONE = 0, UNLOCK, RECEIVED,LOCK
}
    
public enum LEVEL_UP_STATE
{
    NORMAL,
    ADS,
    ACHIVEMENT
}
    
/// <summary>
/// The trailing comma after ADS_PURCHASE is legal C# and adds no member. POPUP_CLOSE is 0 and
/// therefore the default.
/// </summary>
public enum LOCATION_NAME
{
    POPUP_CLOSE,
    HOME,
    SETTINGS,
    ACHIEVEMENT,
    SHOP,
    LEADERBOARD,
    FREE_GIFT,
    BALL_LIST,
    PREPARE_GAME,
    RESULT_GAME,
    CONTINUE_GAME,
    TIPS,
    DAILY_GIFT,
    LANGUAGE_SELECTION,
    SELECT_LOCALSONG,
    RATE_US,
    ACHIEVEMENT_POPUP,
    CREDIT,
    LOADING_GAME,
    DOWNLOAD_SONG,
    PLAY_GAME,
    UNLOCK_PUSH_SONG,
    X2Diamond,
    SONG_DETAILS,
    NEED_DIAMONDS,
    LUCKY_SPIN,
    EXIT_POPUP,
    ADS_PURCHASE,
}
    
public enum FILE_DATA_STATUS
{
    NONE,
    NEED_UPDATE,
    ERROR,
    READY
}

public enum TEXT_CASE
{
    NONE, UPPER_CASE, lower_case, Sentence_case, Capitalized_Case
}
    
public enum VIDEOREWARD
{
    SKIPABLE,
    UNLOCKBALL,
    UNLOCKTHEME,
    UNLOCKSONG,
    CONTINUE,
    GETDIAMOND,
    X2DIAMOND,
    UPLOADSONG,
    SKIPABLE_ENDGAME,
    SKIPABLE_SCROLL
}

/// <summary>
/// Each value equals its member name. Being const, a changed value reaches only code recompiled
/// against it.
/// </summary>
public struct GAMETAG
{
    public const string BlockClone = "BlockClone";
    public const string Block = "Block";
    public const string Boost = "Boost";
    public const string BoostRoad = "BoostRoad";
    public const string Perfect = "Perfect";
    public const string Tree = "Tree";
    public const string ScoreEffect = "ScoreEffect";
    public const string Ball = "Ball";
    public const string Combo = "Combo";

}
    
public enum LOGIN_TYPE
{
    New_User, Existing_User
}

public enum THEME_STATUS
{
    LOCKED, CURRENT, OPENED
}

public enum GAME_PLAY
{
    NORMAL, GRID2,GRID3
}

public enum SONGTYPE
{
    VIDEO, OPEN, LOCK, INVITE,PUSH
}

public enum Buy_Type
{
    BALL, SONG, CONTINUE,LOCAL_SONG
}

public enum RotateType
{
    LEFT, RIGHT
}

public enum SONG_PLAY_COST
{
    None,
    Diamonds,
    RewardVideo,
    Live,
    Free
}            
    
public enum PopUpAnimate
{
    SLIDEDOWN,
    FADEIN,
    Move_Scale_All
}
/// <summary>
/// The explicit values 1 and 2 leave 0, the default of an unset field, outside the named members,
/// so an uninitialised value matches neither TOP nor BOTTOM.
/// </summary>
public enum IronSourceBannerPosition {
    TOP = 1,
    BOTTOM = 2
}
