/// <summary>
/// Named string keys for the localization table, grouped by game prefix and by screen: game names,
/// power-up titles and descriptions, shared labels, menu and settings entries, modal texts and shop
/// items.
/// </summary>
public class LocalizationConstants
{
    /// <summary>
    /// The constant's name and its key differ here; a lookup uses only the string value,
    /// "hh_msg_start_1".
    /// </summary>
    public const string HH_DESCRIPTION = "hh_msg_start_1";
    public const string AW_MSG_START_1 = "aw_msg_start_1";
    public const string AW_NAME = "aw_name";

    /// <summary>
    /// Each description key pairs with the title key of the same power-up below; for example,
    /// AW_POWERUP_DESC_LUCKY_WHACKER pairs with AW_POWERUP_LUCKY_WHACKER.
    /// </summary>
    public const string AW_POWERUP_DESC_LUCKY_WHACKER = "aw_powerup_desc_lucky_whacker";
    public const string AW_POWERUP_DESC_MIGHTY_MALLET = "aw_powerup_desc_mighty_mallet";
    public const string AW_POWERUP_DESC_ZERO_GRAVITY = "aw_powerup_desc_zero_gravity";

    public const string AW_POWERUP_LUCKY_WHACKER = "aw_powerup_lucky_whacker";
    public const string AW_POWERUP_MIGHTY_MALLET = "aw_powerup_mighty_mallet";
    public const string AW_POWERUP_ZERO_GRAVITY = "aw_powerup_zero_gravity";

    /// <summary>
    /// Keys for the CP, UC and HH groups follow one pattern: prefix_powerup_name for a title and
    /// prefix_powerup_desc_name for its description.
    /// </summary>
    public const string CP_NAME = "cp_name";
    public const string CP_POWERUP_BONUS = "cp_powerup_bonus";
    public const string CP_POWERUP_COIN_WALL = "cp_powerup_coin_wall";

    public const string CP_POWERUP_DESC_BONUS = "cp_powerup_desc_bonus";
    public const string CP_POWERUP_DESC_COIN_WALL = "cp_powerup_desc_coin_wall";
    public const string CP_POWERUP_DESC_GIANT_COIN = "cp_powerup_desc_giant_coin";
    public const string CP_POWERUP_DESC_SHAKE = "cp_powerup_desc_shake";

    public const string CP_POWERUP_GIANT_COIN = "cp_powerup_giant_coin";
    public const string CP_POWERUP_SHAKE = "cp_powerup_shake";

    public const string UC_NAME = "uc_name";
    public const string UC_POWERUP_BOMB = "uc_powerup_bomb";

    public const string UC_POWERUP_DESC_BOMB = "uc_powerup_desc_bomb";
    public const string UC_POWERUP_DESC_INSTAPRIZE = "uc_powerup_desc_instaprize";
    public const string UC_POWERUP_DESC_MAGNET = "uc_powerup_desc_magnet";

    public const string UC_POWERUP_INSTAPRIZE = "uc_powerup_instaprize";
    public const string UC_POWERUP_MAGNET = "uc_powerup_magnet";

    public const string HH_NAME = "hh_name";
    public const string HH_POWERUP_BIG_HOOP = "hh_powerup_big_hoop";
    public const string HH_POWERUP_DESC_BIG_HOOP = "hh_powerup_desc_big_hoop";
    public const string HH_POWERUP_DESC_DOUBLE_SCORE = "hh_powerup_desc_double_score";
    public const string HH_POWERUP_DESC_TIME_BALL = "hh_powerup_desc_time_ball";
    public const string HH_POWERUP_DOUBLE_SCORE = "hh_powerup_double_score";
    public const string HH_POWERUP_TIME_BALL = "hh_powerup_time_ball";

    /// <summary>
    /// These unprefixed keys are not tied to any one game prefix.
    /// </summary>
    public const string SCORE = "score";
    public const string LEVEL = "level";
    public const string BONUS = "bonus";
    public const string ROUND = "round";
    public const string TARGET = "target";

    //shared
    public const string FACEBOOK = "facebook";
    /// <summary>
    /// Social and high-score labels under the shared heading above.
    /// </summary>
    public const string TWITTER = "twitter";
    public const string FOLLOW = "follow";
    public const string LIKE = "like";
    public const string MACHINE_HIGH_SCORE = "machine_high_score";

    /// <summary>
    /// Main-menu keys; every value here carries the menu_ prefix.
    /// </summary>
    public const string MENU_COMING_SOON = "menu_coming_soon";
    public const string MENU_TAP_MACHINE = "menu_tap_machine";
    public const string MENU_PRESENTED_BY = "menu_presented_by";
    public const string MENU_GALLERY = "menu_gallery";
    public const string MENU_SHOP = "menu_shop";
    public const string MENU_TOP_UP = "menu_top_up";
    public const string MENU_FB_GET = "menu_fb_get";
    public const string MENU_FB_LOGOUT = "menu_fb_logout";
    public const string MENU_FB_CONNECT = "menu_fb_connect";

    //menu setting option
    public const string MENU_SETTINGS = "menu_settings";
    /// <summary>
    /// Settings-menu keys; each value extends the menu_settings prefix of MENU_SETTINGS.
    /// </summary>
    public const string MENU_SETTINGS_MUSIC = "menu_settings_music";
    public const string MENU_SETTINGS_OFF = "menu_settings_off";
    public const string MENU_SETTINGS_ON = "menu_settings_on";
    public const string MENU_SETTINGS_SFX = "menu_settings_sfx";
    public const string MENU_SETTINGS_MORE_GAMES = "menu_settings_more_games";
    public const string MENU_SETTINGS_CREDITS = "menu_settings_credits";
    public const string MENU_SETTINGS_LANGUAGE = "menu_settings_language";
    public const string MENU_SETTINGS_PRIVACY_POLICY = "menu_settings_privacy_policy";
    public const string MENU_SETTINGS_DAILY_REWARDS = "menu_settings_daily_rewards";
    public const string MENU_SETTINGS_REMOVE_ADS = "menu_settings_remove_ads";

    //modals

    public const string MODAL_SYNC_CONFIRM_TITLE = "modal_sync_confirm_title";
    public const string MODAL_SYNC_CONFIRM_MESSAGE = "modal_sync_confirm_message";
    public const string MODAL_SYNC_CURRENT_PROGRESS = "modal_sync_current_progress";
    public const string MODAL_SYNC_CLOUD_DATA = "modal_sync_cloud_data";
    /// <summary>
    /// The numbered and lettered parts (1, 2a, 2b) are separate entries, so each part is looked up
    /// on its own.
    /// </summary>
    public const string MODAL_SYNC_CONFIRM_MESSAGE1 = "modal_sync_confirm_message1";
    public const string MODAL_SYNC_CONFIRM_MESSAGE2A = "modal_sync_confirm_message2a";
    public const string MODAL_SYNC_CONFIRM_MESSAGE2B = "modal_sync_confirm_message2b";
    public const string MODAL_SYNC_CONFIRM_INSTRUCTION = "modal_sync_confirm_instruction";

    public const string MODAL_SYNC_YES = "modal_sync_yes";
    public const string MODAL_ALLOW = "modal_allow";
    public const string MODAL_CONFIRM = "modal_confirm";
    public const string MODAL_DENY = "modal_deny";
    public const string MODAL_CONTINUE = "modal_continue";
    /// <summary>
    /// Unlike the names around it, this value has no modal_ prefix; lookups use "watch_a_video".
    /// </summary>
    public const string MODAL_WATCH_A_VIDEO = "watch_a_video";
    public const string MODAL_OK = "modal_ok";
    public const string MODAL_OR = "modal_or";

    public const string START = "start";

    /// <summary>
    /// This value has a space between "art" and "director", not an underscore, and the table entry
    /// must match it character for character.
    /// </summary>
    public const string MODAL_CREDITS_ART_DIRECTOR = "modal_credits_art director";
    public const string MODAL_CREDITS_ARTISTS = "modal_credits_artists";
    public const string MODAL_CREDITS_DESIGNERS = "modal_credits_designers";
    public const string MODAL_CREDITS_DEVELOPERS = "modal_credits_developers";
    public const string MODAL_CREDITS_MUSIC_COMPOSER = "modal_credits_music_composer";
    public const string MODAL_CREDITS_TESTERS = "modal_credits_testers";

    /// <summary>
    /// General modal keys, all sharing the modal_ prefix in their values.
    /// </summary>
    public const string MODAL_DAILY_TITLE = "modal_daily_title";
    public const string MODAL_FAIL_AD_DESCRIPTION = "modal_fail_ad_description";
    public const string MODAL_FAIL_AD_TITLE = "modal_fail_ad_title";
    public const string MODAL_FAIL_PLAY = "modal_fail_play";
    public const string MODAL_NEED_MORE_COINS = "modal_need_more_coins";
    public const string MODAL_FB_CONNECT = "modal_fb_connect";
    public const string MODAL_FB_LOGIN = "modal_fb_login";
    public const string MODAL_FB_ITEM1_TITLE = "modal_fb_item1_title";
    public const string MODAL_FB_ITEM2_TITLE = "modal_fb_item2_title";
    public const string MODAL_FB_ITEM3_TITLE = "modal_fb_item3_title";
    public const string MODAL_FB_FAILED = "modal_fb_failed";
    public const string MODAL_GAME_OVER = "modal_game_over";
    public const string MODAL_GO_TO_SHOP = "modal_go_to_shop";
    public const string MODAL_INITIAL_DESCRIPTION = "modal_initial_description";
    public const string MODAL_INITIAL_TITLE = "modal_initial_title";
    public const string MODAL_MSG_COINS_RECEIVED = "modal_msg_coins_received";
    public const string MODAL_MSG_DOUBLE_REWARDS = "modal_msg_double_rewards";
    public const string MODAL_NEXT_ROUND = "modal_next_round";
    public const string MODAL_NO_POWERUP_DESCRIPTION = "modal_no_powerup_description";
    public const string MODAL_NO_POWERUP_TITLE = "modal_no_powerup_title";
    public const string MODAL_NOCOINS_DESCRIPTION = "modal_nocoins_description";
    public const string MODAL_PERMISSION_MESSAGE1 = "modal_permission_message1";
    public const string MODAL_PERMISSION_MESSAGE2 = "modal_permission_message2";
    public const string MODAL_POWERUP_PURCHASE_FAILED = "modal_powerup_purchase_failed";
    public const string MODAL_REWARD_TITLE = "modal_reward_title";
    public const string MODAL_SHOP_INFO_CHEST = "modal_shop_info_chest";
    public const string MODAL_SHOP_INFO_COINS = "modal_shop_info_coins";
    /// <summary>
    /// These three values carry no modal_ prefix even though they sit among the modal keys.
    /// </summary>
    public const string NEXT_FREE_COIN = "next_free_coin";
    public const string PRIZE_COLLECTED = "prize_collected";
    public const string PRIZEWALL_COLLECTED = "prizewall_collected";

    /// <summary>
    /// Shop item and header keys, all with the shop_ prefix.
    /// </summary>
    public const string SHOP_CHEST_BRONZE = "shop_chest_bronze";
    public const string SHOP_CHEST_GOLDEN = "shop_chest_golden";
    public const string SHOP_CHEST_POWERUP = "shop_chest_powerup";
    public const string SHOP_CHEST_SILVER = "shop_chest_silver";
    public const string SHOP_COINS_BAG = "shop_coins_bag";
    public const string SHOP_COINS_BOX = "shop_coins_box";
    public const string SHOP_COINS_HANDFUL = "shop_coins_handful";
    public const string SHOP_COINS_PURSE = "shop_coins_purse";
    public const string SHOP_HEADER_COINS = "shop_header_coins";
    /// <summary>
    /// This value is "shop_header_powerups", which matches the SHOP_HEADER_ values and not the
    /// constant's own name.
    /// </summary>
    public const string SHOP_POWERUPS = "shop_header_powerups";
    public const string SHOP_HEADER_CHESTS = "shop_header_chests";
    public const string SHOP_HEADER_GET_FREE_COINS = "shop_header_get_free_coins";
    public const string SHOP_MOST_POPULAR = "shop_most_popular";
    public const string SHOP_BEST_VALUE = "shop_best_value";
    public const string SHOP_POWERUP_INFO_GAME = "shop_powerup_info_game";

    /// <summary>
    /// Keys for the remove-ads modal, a title and description pair in the same form as the other
    /// modal keys.
    /// </summary>
    public const string MODAL_REMOVE_ADS_TITLE = "modal_remove_ads_title";
    public const string MODAL_REMOVE_ADS_DESCRIPTION = "modal_remove_ads_description";
}
