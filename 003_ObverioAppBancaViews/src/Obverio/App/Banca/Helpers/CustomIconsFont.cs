/*
 * Holds a set of string constants, each one UTF-16 character from the Unicode Private Use Area,
 * with one name per icon. Private Use code points have no standard glyph, so what appears on
 * screen depends on the font used to draw the text. The class has no methods and no state, and
 * callers read the constants through the type name. The 155 constants cover every code point from
 * U+E900 to U+E99A exactly once, so no two names share a code. Because they are const, C# copies
 * each value into every assembly that reads it when that assembly is compiled.
 */
namespace Obverio.App.Banca.Helpers;

/// <summary>
/// The class is not static, but it has only const members, which C# treats as static. They are read
/// as CustomIconsFont.icon_home, so an instance adds nothing.
/// </summary>
public class CustomIconsFont
{
    /// <summary>
    /// These five hold the highest codes in the set, U+E996 to U+E99A, though they are not in
    /// numeric order. No constant uses a value above U+E99A, and every value from U+E900 up to it
    /// is already taken, so a new icon with its own code needs a value outside that range.
    /// </summary>
    public const string icon_entrada = "\ue998";
    public const string icon_salida = "\ue999";
    public const string icon_briefcase = "\ue99a";
    public const string icon_search_outline = "\ue997";
    public const string icon_phone_outline = "\ue996";
    /// <summary>
    /// From here the values rise by one per line with no gaps, from U+E900 on this line to U+E995
    /// at the end of the class, so a constant's code follows from its position in this run.
    /// </summary>
    public const string icon_add_circle = "\ue900";
    public const string icon_add_outline = "\ue901";
    public const string icon_address_book = "\ue902";
    public const string icon_arrow_back_outline = "\ue903";
    public const string icon_arrow_down_outline = "\ue904";
    public const string icon_arrow_forward = "\ue905";
    public const string icon_arrow_forward_outline = "\ue906";
    public const string icon_arrows_down_up = "\ue907";
    public const string icon_arrow_up_outline = "\ue908";
    public const string icon_ball_basketball = "\ue909";
    public const string icon_bolt_off = "\ue90a";
    public const string icon_bookmark = "\ue90b";
    /// <summary>
    /// The brand names run without a break from U+E90C to U+E91A.
    /// </summary>
    public const string icon_brand_adobe = "\ue90c";
    public const string icon_brand_airbnb = "\ue90d";
    public const string icon_brand_dribbble = "\ue90e";
    public const string icon_brand_facebook = "\ue90f";
    public const string icon_brand_figma = "\ue910";
    public const string icon_brand_github = "\ue911";
    public const string icon_brand_instagram = "\ue912";
    public const string icon_brand_mcdonalds = "\ue913";
    public const string icon_brand_netflix = "\ue914";
    public const string icon_brand_revolut = "\ue915";
    public const string icon_brand_safari = "\ue916";
    public const string icon_brand_spotify = "\ue917";
    public const string icon_brand_steam = "\ue918";
    public const string icon_brand_whatsapp = "\ue919";
    public const string icon_brand_youtube = "\ue91a";
    public const string icon_broadcast = "\ue91b";
    public const string icon_building_bank = "\ue91c";
    public const string icon_calendar_event = "\ue91d";
    public const string icon_calendar_outline = "\ue91e";
    public const string icon_calendar_plus = "\ue91f";
    public const string icon_card = "\ue920";
    public const string icon_card_outline = "\ue921";
    public const string icon_card_receive = "\ue922";
    public const string icon_card_send = "\ue923";
    public const string icon_chart = "\ue924";
    public const string icon_chart_area = "\ue925";
    public const string icon_check = "\ue926";
    public const string icon_chevron_back_outline = "\ue927";
    public const string icon_chevron_down_outline = "\ue928";
    public const string icon_chevron_forward_outline = "\ue929";
    public const string icon_chevron_up_outline = "\ue92a";
    public const string icon_circle_check = "\ue92b";
    public const string icon_clock_hour_4 = "\ue92c";
    public const string icon_close_outline = "\ue92d";
    public const string icon_coin = "\ue92e";
    public const string icon_color_filter = "\ue92f";
    public const string icon_confetti = "\ue930";
    public const string icon_copy = "\ue931";
    public const string icon_current_location = "\ue932";
    public const string icon_device_gamepad = "\ue933";
    public const string icon_device_mobile = "\ue934";
    public const string icon_document_text = "\ue935";
    public const string icon_dots_vertical = "\ue936";
    public const string icon_edit = "\ue937";
    public const string icon_element_3 = "\ue938";
    public const string icon_element_plus = "\ue939";
    public const string icon_eye_off_outline = "\ue93a";
    public const string icon_eye_outline = "\ue93b";
    public const string icon_file_description = "\ue93c";
    /// <summary>
    /// Names are case-sensitive in C#. icon_Filter and icon_Search begin with a capital letter,
    /// unlike their neighbours, so callers must spell them exactly that way.
    /// </summary>
    public const string icon_Filter = "\ue93d";
    public const string icon_filter_circle_outline = "\ue93e";
    public const string icon_filter_outline = "\ue93f";
    public const string icon_finger_print_outline = "\ue940";
    public const string icon_flame = "\ue941";
    public const string icon_gift_outline = "\ue942";
    public const string icon_glass_full = "\ue943";
    public const string icon_globe_outline = "\ue944";
    public const string icon_graph = "\ue945";
    public const string icon_headset = "\ue946";
    public const string icon_heart = "\ue947";
    public const string icon_heartbeat = "\ue948";
    public const string icon_help_circle_outline = "\ue949";
    public const string icon_home = "\ue94a";
    public const string icon_import = "\ue94b";
    public const string icon_information_circle_outline = "\ue94c";
    public const string icon_layout_grid = "\ue94d";
    public const string icon_layout_list = "\ue94e";
    public const string icon_link_outline = "\ue94f";
    public const string icon_lock = "\ue950";
    public const string icon_logout = "\ue951";
    public const string icon_mail = "\ue952";
    public const string icon_map_2 = "\ue953";
    public const string icon_map_pin = "\ue954";
    public const string icon_minimize = "\ue955";
    public const string icon_moneybag = "\ue956";
    public const string icon_moon = "\ue957";
    public const string icon_moon_outline = "\ue958";
    public const string icon_music = "\ue959";
    public const string icon_news = "\ue95a";
    public const string icon_notification = "\ue95b";
    public const string icon_notifications_outline = "\ue95c";
    public const string icon_photo_heart = "\ue95d";
    public const string icon_photo_plus = "\ue95e";
    public const string icon_player_pause = "\ue95f";
    public const string icon_profile = "\ue960";
    public const string icon_qrcode = "\ue961";
    public const string icon_receipt_outline = "\ue962";
    public const string icon_remove_outline = "\ue963";
    public const string icon_rocket = "\ue964";
    public const string icon_scan = "\ue965";
    /// <summary>
    /// icon_Search (U+E966), icon_search_outline (U+E997) and icon_search_bold (U+E991) are three
    /// distinct values. Choosing one name over another changes the character emitted, and so the
    /// glyph shown.
    /// </summary>
    public const string icon_Search = "\ue966";
    public const string icon_settings = "\ue967";
    public const string icon_share_outline = "\ue968";
    public const string icon_shield_check = "\ue969";
    public const string icon_shield_lock = "\ue96a";
    public const string icon_speakerphone = "\ue96b";
    public const string icon_star = "\ue96c";
    public const string icon_star_half = "\ue96d";
    public const string icon_star_outline = "\ue96e";
    public const string icon_sunny_outline = "\ue96f";
    public const string icon_system_uicons = "\ue970";
    public const string icon_ticket = "\ue971";
    public const string icon_ticket_1 = "\ue972";
    public const string icon_trending_up = "\ue973";
    public const string icon_user = "\ue974";
    public const string icon_video = "\ue975";
    public const string icon_wallet_outline = "\ue976";
    /// <summary>
    /// The _bold names span U+E977 to U+E995. A bold name and its plain counterpart have different
    /// codes: for example, icon_home is U+E94A and icon_home_bold is U+E995.
    /// </summary>
    public const string icon_settings_bold = "\ue977";
    public const string icon_volume_medium_bold = "\ue978";
    public const string icon_play_bold = "\ue979";
    public const string icon_ticket_bold = "\ue97a";
    public const string icon_heart_bold = "\ue97b";
    public const string icon_element_3_bold = "\ue97c";
    public const string icon_camera_reverse_bold = "\ue97d";
    public const string icon_camera_bold = "\ue97e";
    public const string icon_flash_off_bold = "\ue97f";
    public const string icon_money_change_bold = "\ue980";
    public const string icon_star_bold = "\ue981";
    public const string icon_git_merge_bold = "\ue982";
    public const string icon_shopping_cart_bold = "\ue983";
    public const string icon_house_bold = "\ue984";
    public const string icon_buildings_bold = "\ue985";
    public const string icon_airplane_bold = "\ue986";
    public const string icon_bag_add_bold = "\ue987";
    public const string icon_wallet_bold = "\ue988";
    public const string icon_flash_bold = "\ue989";
    public const string icon_cpu_charge_bold = "\ue98a";
    public const string icon_ellipsis_horizontal_sharp_bold = "\ue98b";
    public const string icon_arrow_circle_up_bold = "\ue98c";
    public const string icon_arrow_circle_down_bold = "\ue98d";
    public const string icon_arrow_circle_right_bold = "\ue98e";
    public const string icon_arrow_circle_left_bold = "\ue98f";
    public const string icon_document_text_bold = "\ue990";
    public const string icon_search_bold = "\ue991";
    public const string icon_profile_bold = "\ue992";
    public const string icon_graph_bold = "\ue993";
    public const string icon_chart_bold = "\ue994";
    /// <summary>
    /// This is the highest code in the rising run. The next values, U+E996 to U+E99A, belong to the
    /// five constants declared at the top of the class.
    /// </summary>
    public const string icon_home_bold = "\ue995";
}
