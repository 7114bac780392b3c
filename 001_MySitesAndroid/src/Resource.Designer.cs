#pragma warning disable 1591

namespace MySites.Android {
	
	
	/// <summary>
	///  Automatically generated class containing application resource identifiers.
	///  Updated by Xamarin.Android Resource Designer whenever app resources changed.
	///  Do not modify contents of this file.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::MySites.Android.Resource.String.ApplicationName;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::MySites.Android.Resource.String.Hello;
		}
		
		public class Animation {
			
			// aapt resource value: 0x7f040000
			public const int abc_fade_in = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int abc_fade_out = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int abc_slide_in_bottom = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int abc_slide_in_top = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int abc_slide_out_bottom = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int abc_slide_out_top = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int fromdown = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int fromleft = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int fromright = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int item_favorite_state = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int item_read_state = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int loading_listview_item = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int normal_listview_item = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int pushdown = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int pushup = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int todown = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int toleft = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int toright = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int HorizontalSwipeLeftToRight = 2130968594;
			
			// aapt resource value: 0x7f040013
			public const int HorizontalSwipeRightToLeft = 2130968595;
			
			// aapt resource value: 0x7f040014
			public const int SlideInLeft = 2130968596;
			
			// aapt resource value: 0x7f040015
			public const int SlideOutRight = 2130968597;
			
			// aapt resource value: 0x7f040016
			public const int activity_in_back = 2130968598;
			
			// aapt resource value: 0x7f040017
			public const int activity_in_forward = 2130968599;
			
			// aapt resource value: 0x7f040018
			public const int activity_out_back = 2130968600;
			
			// aapt resource value: 0x7f040019
			public const int anim_backward_close = 2130968601;
			
			// aapt resource value: 0x7f04001a
			public const int anim_static = 2130968602;
			
			// aapt resource value: 0x7f04001b
			public const int delete_rss_item = 2130968603;
			
			// aapt resource value: 0x7f04001c
			public const int dynamic_list_item_delete = 2130968604;
			
			// aapt resource value: 0x7f04001d
			public const int fade_out = 2130968605;
			
			// aapt resource value: 0x7f04001e
			public const int no_animation = 2130968606;
			
			// aapt resource value: 0x7f04001f
			public const int slide_in_from_left = 2130968607;
			
			// aapt resource value: 0x7f040020
			public const int slide_in_from_right = 2130968608;
			
			// aapt resource value: 0x7f040021
			public const int slide_out_to_left = 2130968609;
			
			// aapt resource value: 0x7f040022
			public const int slide_out_to_right = 2130968610;
			
			// aapt resource value: 0x7f040023
			public const int up_and_gone = 2130968611;
			
			static Animation() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public class Array {
			
			// aapt resource value: 0x7f0d0001
			public const int entries_age = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int entries_age_values = 2131558402;
			
			// aapt resource value: 0x7f0d0004
			public const int entries_count = 2131558404;
			
			// aapt resource value: 0x7f0d0007
			public const int font_size_entries = 2131558407;
			
			// aapt resource value: 0x7f0d0008
			public const int font_size_values = 2131558408;
			
			// aapt resource value: 0x7f0d0005
			public const int network_type_entries = 2131558405;
			
			// aapt resource value: 0x7f0d0006
			public const int network_type_values = 2131558406;
			
			// aapt resource value: 0x7f0d0000
			public const int sync_freq_entries = 2131558400;
			
			// aapt resource value: 0x7f0d0003
			public const int sync_freq_values = 2131558403;
			
			static Array() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		public class Attribute {
			
			// aapt resource value: 0x7f01000f
			public const int actionBarDivider = 2130771983;
			
			// aapt resource value: 0x7f010010
			public const int actionBarItemBackground = 2130771984;
			
			// aapt resource value: 0x7f01000e
			public const int actionBarSize = 2130771982;
			
			// aapt resource value: 0x7f01000c
			public const int actionBarSplitStyle = 2130771980;
			
			// aapt resource value: 0x7f01000b
			public const int actionBarStyle = 2130771979;
			
			// aapt resource value: 0x7f010008
			public const int actionBarTabBarStyle = 2130771976;
			
			// aapt resource value: 0x7f010007
			public const int actionBarTabStyle = 2130771975;
			
			// aapt resource value: 0x7f010009
			public const int actionBarTabTextStyle = 2130771977;
			
			// aapt resource value: 0x7f01000d
			public const int actionBarWidgetTheme = 2130771981;
			
			// aapt resource value: 0x7f010016
			public const int actionButtonStyle = 2130771990;
			
			// aapt resource value: 0x7f010047
			public const int actionDropDownStyle = 2130772039;
			
			// aapt resource value: 0x7f01004e
			public const int actionLayout = 2130772046;
			
			// aapt resource value: 0x7f010011
			public const int actionMenuTextAppearance = 2130771985;
			
			// aapt resource value: 0x7f010012
			public const int actionMenuTextColor = 2130771986;
			
			// aapt resource value: 0x7f01003c
			public const int actionModeBackground = 2130772028;
			
			// aapt resource value: 0x7f01003b
			public const int actionModeCloseButtonStyle = 2130772027;
			
			// aapt resource value: 0x7f01003e
			public const int actionModeCloseDrawable = 2130772030;
			
			// aapt resource value: 0x7f010040
			public const int actionModeCopyDrawable = 2130772032;
			
			// aapt resource value: 0x7f01003f
			public const int actionModeCutDrawable = 2130772031;
			
			// aapt resource value: 0x7f010044
			public const int actionModeFindDrawable = 2130772036;
			
			// aapt resource value: 0x7f010041
			public const int actionModePasteDrawable = 2130772033;
			
			// aapt resource value: 0x7f010046
			public const int actionModePopupWindowStyle = 2130772038;
			
			// aapt resource value: 0x7f010042
			public const int actionModeSelectAllDrawable = 2130772034;
			
			// aapt resource value: 0x7f010043
			public const int actionModeShareDrawable = 2130772035;
			
			// aapt resource value: 0x7f01003d
			public const int actionModeSplitBackground = 2130772029;
			
			// aapt resource value: 0x7f01003a
			public const int actionModeStyle = 2130772026;
			
			// aapt resource value: 0x7f010045
			public const int actionModeWebSearchDrawable = 2130772037;
			
			// aapt resource value: 0x7f01000a
			public const int actionOverflowButtonStyle = 2130771978;
			
			// aapt resource value: 0x7f010050
			public const int actionProviderClass = 2130772048;
			
			// aapt resource value: 0x7f01004f
			public const int actionViewClass = 2130772047;
			
			// aapt resource value: 0x7f01006c
			public const int activityChooserViewStyle = 2130772076;
			
			// aapt resource value: 0x7f01006e
			public const int adSize = 2130772078;
			
			// aapt resource value: 0x7f01006f
			public const int adSizes = 2130772079;
			
			// aapt resource value: 0x7f010070
			public const int adUnitId = 2130772080;
			
			// aapt resource value: 0x7f01002f
			public const int background = 2130772015;
			
			// aapt resource value: 0x7f010031
			public const int backgroundSplit = 2130772017;
			
			// aapt resource value: 0x7f010030
			public const int backgroundStacked = 2130772016;
			
			// aapt resource value: 0x7f010018
			public const int buttonBarButtonStyle = 2130771992;
			
			// aapt resource value: 0x7f010017
			public const int buttonBarStyle = 2130771991;
			
			// aapt resource value: 0x7f010086
			public const int buyButtonAppearance = 2130772102;
			
			// aapt resource value: 0x7f010083
			public const int buyButtonHeight = 2130772099;
			
			// aapt resource value: 0x7f010085
			public const int buyButtonText = 2130772101;
			
			// aapt resource value: 0x7f010084
			public const int buyButtonWidth = 2130772100;
			
			// aapt resource value: 0x7f010072
			public const int cameraBearing = 2130772082;
			
			// aapt resource value: 0x7f010073
			public const int cameraTargetLat = 2130772083;
			
			// aapt resource value: 0x7f010074
			public const int cameraTargetLng = 2130772084;
			
			// aapt resource value: 0x7f010075
			public const int cameraTilt = 2130772085;
			
			// aapt resource value: 0x7f010076
			public const int cameraZoom = 2130772086;
			
			// aapt resource value: 0x7f010032
			public const int customNavigationLayout = 2130772018;
			
			// aapt resource value: 0x7f010054
			public const int disableChildrenWhenDisabled = 2130772052;
			
			// aapt resource value: 0x7f010028
			public const int displayOptions = 2130772008;
			
			// aapt resource value: 0x7f01002e
			public const int divider = 2130772014;
			
			// aapt resource value: 0x7f01001b
			public const int dividerHorizontal = 2130771995;
			
			// aapt resource value: 0x7f010056
			public const int dividerPadding = 2130772054;
			
			// aapt resource value: 0x7f01001a
			public const int dividerVertical = 2130771994;
			
			// aapt resource value: 0x7f010021
			public const int dropDownListViewStyle = 2130772001;
			
			// aapt resource value: 0x7f010048
			public const int dropdownListPreferredItemHeight = 2130772040;
			
			// aapt resource value: 0x7f010080
			public const int environment = 2130772096;
			
			// aapt resource value: 0x7f01006b
			public const int expandActivityOverflowButtonDrawable = 2130772075;
			
			// aapt resource value: 0x7f010082
			public const int fragmentMode = 2130772098;
			
			// aapt resource value: 0x7f010081
			public const int fragmentStyle = 2130772097;
			
			// aapt resource value: 0x7f010026
			public const int height = 2130772006;
			
			// aapt resource value: 0x7f010013
			public const int homeAsUpIndicator = 2130771987;
			
			// aapt resource value: 0x7f010033
			public const int homeLayout = 2130772019;
			
			// aapt resource value: 0x7f01002c
			public const int icon = 2130772012;
			
			// aapt resource value: 0x7f01005a
			public const int iconifiedByDefault = 2130772058;
			
			// aapt resource value: 0x7f010035
			public const int indeterminateProgressStyle = 2130772021;
			
			// aapt resource value: 0x7f01006a
			public const int initialActivityCount = 2130772074;
			
			// aapt resource value: 0x7f010059
			public const int isLightTheme = 2130772057;
			
			// aapt resource value: 0x7f010037
			public const int itemPadding = 2130772023;
			
			// aapt resource value: 0x7f01004c
			public const int listChoiceBackgroundIndicator = 2130772044;
			
			// aapt resource value: 0x7f010022
			public const int listPopupWindowStyle = 2130772002;
			
			// aapt resource value: 0x7f01001c
			public const int listPreferredItemHeight = 2130771996;
			
			// aapt resource value: 0x7f01001e
			public const int listPreferredItemHeightLarge = 2130771998;
			
			// aapt resource value: 0x7f01001d
			public const int listPreferredItemHeightSmall = 2130771997;
			
			// aapt resource value: 0x7f01001f
			public const int listPreferredItemPaddingLeft = 2130771999;
			
			// aapt resource value: 0x7f010020
			public const int listPreferredItemPaddingRight = 2130772000;
			
			// aapt resource value: 0x7f01002d
			public const int logo = 2130772013;
			
			// aapt resource value: 0x7f010071
			public const int mapType = 2130772081;
			
			// aapt resource value: 0x7f010089
			public const int maskedWalletDetailsBackground = 2130772105;
			
			// aapt resource value: 0x7f01008b
			public const int maskedWalletDetailsButtonBackground = 2130772107;
			
			// aapt resource value: 0x7f01008a
			public const int maskedWalletDetailsButtonTextAppearance = 2130772106;
			
			// aapt resource value: 0x7f010088
			public const int maskedWalletDetailsHeaderTextAppearance = 2130772104;
			
			// aapt resource value: 0x7f01008d
			public const int maskedWalletDetailsLogoImageType = 2130772109;
			
			// aapt resource value: 0x7f01008c
			public const int maskedWalletDetailsLogoTextColor = 2130772108;
			
			// aapt resource value: 0x7f010087
			public const int maskedWalletDetailsTextAppearance = 2130772103;
			
			// aapt resource value: 0x7f010027
			public const int navigationMode = 2130772007;
			
			// aapt resource value: 0x7f010039
			public const int paddingEnd = 2130772025;
			
			// aapt resource value: 0x7f010038
			public const int paddingStart = 2130772024;
			
			// aapt resource value: 0x7f01004b
			public const int panelMenuListTheme = 2130772043;
			
			// aapt resource value: 0x7f01004a
			public const int panelMenuListWidth = 2130772042;
			
			// aapt resource value: 0x7f010049
			public const int popupMenuStyle = 2130772041;
			
			// aapt resource value: 0x7f010053
			public const int popupPromptView = 2130772051;
			
			// aapt resource value: 0x7f010036
			public const int progressBarPadding = 2130772022;
			
			// aapt resource value: 0x7f010034
			public const int progressBarStyle = 2130772020;
			
			// aapt resource value: 0x7f010051
			public const int prompt = 2130772049;
			
			// aapt resource value: 0x7f01005b
			public const int queryHint = 2130772059;
			
			// aapt resource value: 0x7f01005c
			public const int searchDropdownBackground = 2130772060;
			
			// aapt resource value: 0x7f010065
			public const int searchResultListItemHeight = 2130772069;
			
			// aapt resource value: 0x7f010069
			public const int searchViewAutoCompleteTextView = 2130772073;
			
			// aapt resource value: 0x7f01005d
			public const int searchViewCloseIcon = 2130772061;
			
			// aapt resource value: 0x7f010061
			public const int searchViewEditQuery = 2130772065;
			
			// aapt resource value: 0x7f010062
			public const int searchViewEditQueryBackground = 2130772066;
			
			// aapt resource value: 0x7f01005e
			public const int searchViewGoIcon = 2130772062;
			
			// aapt resource value: 0x7f01005f
			public const int searchViewSearchIcon = 2130772063;
			
			// aapt resource value: 0x7f010063
			public const int searchViewTextField = 2130772067;
			
			// aapt resource value: 0x7f010064
			public const int searchViewTextFieldRight = 2130772068;
			
			// aapt resource value: 0x7f010060
			public const int searchViewVoiceIcon = 2130772064;
			
			// aapt resource value: 0x7f010019
			public const int selectableItemBackground = 2130771993;
			
			// aapt resource value: 0x7f01004d
			public const int showAsAction = 2130772045;
			
			// aapt resource value: 0x7f010055
			public const int showDividers = 2130772053;
			
			// aapt resource value: 0x7f010058
			public const int spinnerDropDownItemStyle = 2130772056;
			
			// aapt resource value: 0x7f010052
			public const int spinnerMode = 2130772050;
			
			// aapt resource value: 0x7f010057
			public const int spinnerStyle = 2130772055;
			
			// aapt resource value: 0x7f010029
			public const int subtitle = 2130772009;
			
			// aapt resource value: 0x7f01002b
			public const int subtitleTextStyle = 2130772011;
			
			// aapt resource value: 0x7f01006d
			public const int textAllCaps = 2130772077;
			
			// aapt resource value: 0x7f010014
			public const int textAppearanceLargePopupMenu = 2130771988;
			
			// aapt resource value: 0x7f010023
			public const int textAppearanceListItem = 2130772003;
			
			// aapt resource value: 0x7f010024
			public const int textAppearanceListItemSmall = 2130772004;
			
			// aapt resource value: 0x7f010067
			public const int textAppearanceSearchResultSubtitle = 2130772071;
			
			// aapt resource value: 0x7f010066
			public const int textAppearanceSearchResultTitle = 2130772070;
			
			// aapt resource value: 0x7f010015
			public const int textAppearanceSmallPopupMenu = 2130771989;
			
			// aapt resource value: 0x7f010068
			public const int textColorSearchUrl = 2130772072;
			
			// aapt resource value: 0x7f01007f
			public const int theme = 2130772095;
			
			// aapt resource value: 0x7f010025
			public const int title = 2130772005;
			
			// aapt resource value: 0x7f01002a
			public const int titleTextStyle = 2130772010;
			
			// aapt resource value: 0x7f010077
			public const int uiCompass = 2130772087;
			
			// aapt resource value: 0x7f010078
			public const int uiRotateGestures = 2130772088;
			
			// aapt resource value: 0x7f010079
			public const int uiScrollGestures = 2130772089;
			
			// aapt resource value: 0x7f01007a
			public const int uiTiltGestures = 2130772090;
			
			// aapt resource value: 0x7f01007b
			public const int uiZoomControls = 2130772091;
			
			// aapt resource value: 0x7f01007c
			public const int uiZoomGestures = 2130772092;
			
			// aapt resource value: 0x7f01007d
			public const int useViewLifecycle = 2130772093;
			
			// aapt resource value: 0x7f010000
			public const int windowActionBar = 2130771968;
			
			// aapt resource value: 0x7f010001
			public const int windowActionBarOverlay = 2130771969;
			
			// aapt resource value: 0x7f010006
			public const int windowFixedHeightMajor = 2130771974;
			
			// aapt resource value: 0x7f010004
			public const int windowFixedHeightMinor = 2130771972;
			
			// aapt resource value: 0x7f010003
			public const int windowFixedWidthMajor = 2130771971;
			
			// aapt resource value: 0x7f010005
			public const int windowFixedWidthMinor = 2130771973;
			
			// aapt resource value: 0x7f010002
			public const int windowSplitActionBar = 2130771970;
			
			// aapt resource value: 0x7f01007e
			public const int zOrderOnTop = 2130772094;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Boolean {
			
			// aapt resource value: 0x7f060000
			public const int abc_action_bar_embed_tabs_pre_jb = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int abc_action_bar_expanded_action_views_exclusive = 2131099649;
			
			// aapt resource value: 0x7f060005
			public const int abc_config_actionMenuItemAllCaps = 2131099653;
			
			// aapt resource value: 0x7f060004
			public const int abc_config_allowActionMenuItemTextWithIcon = 2131099652;
			
			// aapt resource value: 0x7f060003
			public const int abc_config_showMenuShortcutsWhenKeyboardPresent = 2131099651;
			
			// aapt resource value: 0x7f060002
			public const int abc_split_action_bar_is_narrow = 2131099650;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 0x7f070021
			public const int abc_search_url_text_holo = 2131165217;
			
			// aapt resource value: 0x7f070000
			public const int abc_search_url_text_normal = 2131165184;
			
			// aapt resource value: 0x7f070002
			public const int abc_search_url_text_pressed = 2131165186;
			
			// aapt resource value: 0x7f070001
			public const int abc_search_url_text_selected = 2131165185;
			
			// aapt resource value: 0x7f070020
			public const int appbasetheme_color = 2131165216;
			
			// aapt resource value: 0x7f07001e
			public const int bgColor = 2131165214;
			
			// aapt resource value: 0x7f07001c
			public const int blackOverlay = 2131165212;
			
			// aapt resource value: 0x7f07001d
			public const int blueRect = 2131165213;
			
			// aapt resource value: 0x7f07000c
			public const int common_action_bar_splitter = 2131165196;
			
			// aapt resource value: 0x7f070003
			public const int common_signin_btn_dark_text_default = 2131165187;
			
			// aapt resource value: 0x7f070005
			public const int common_signin_btn_dark_text_disabled = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int common_signin_btn_dark_text_focused = 2131165190;
			
			// aapt resource value: 0x7f070004
			public const int common_signin_btn_dark_text_pressed = 2131165188;
			
			// aapt resource value: 0x7f07000b
			public const int common_signin_btn_default_background = 2131165195;
			
			// aapt resource value: 0x7f070007
			public const int common_signin_btn_light_text_default = 2131165191;
			
			// aapt resource value: 0x7f070009
			public const int common_signin_btn_light_text_disabled = 2131165193;
			
			// aapt resource value: 0x7f07000a
			public const int common_signin_btn_light_text_focused = 2131165194;
			
			// aapt resource value: 0x7f070008
			public const int common_signin_btn_light_text_pressed = 2131165192;
			
			// aapt resource value: 0x7f070022
			public const int common_signin_btn_text_dark = 2131165218;
			
			// aapt resource value: 0x7f070023
			public const int common_signin_btn_text_light = 2131165219;
			
			// aapt resource value: 0x7f07001a
			public const int splashbg = 2131165210;
			
			// aapt resource value: 0x7f07001f
			public const int transparent = 2131165215;
			
			// aapt resource value: 0x7f07001b
			public const int mellalixBlue = 2131165211;
			
			// aapt resource value: 0x7f070012
			public const int wallet_bright_foreground_disabled_holo_light = 2131165202;
			
			// aapt resource value: 0x7f07000d
			public const int wallet_bright_foreground_holo_dark = 2131165197;
			
			// aapt resource value: 0x7f070013
			public const int wallet_bright_foreground_holo_light = 2131165203;
			
			// aapt resource value: 0x7f07000f
			public const int wallet_dim_foreground_disabled_holo_dark = 2131165199;
			
			// aapt resource value: 0x7f07000e
			public const int wallet_dim_foreground_holo_dark = 2131165198;
			
			// aapt resource value: 0x7f070011
			public const int wallet_dim_foreground_inverse_disabled_holo_dark = 2131165201;
			
			// aapt resource value: 0x7f070010
			public const int wallet_dim_foreground_inverse_holo_dark = 2131165200;
			
			// aapt resource value: 0x7f070017
			public const int wallet_highlighted_text_holo_dark = 2131165207;
			
			// aapt resource value: 0x7f070016
			public const int wallet_highlighted_text_holo_light = 2131165206;
			
			// aapt resource value: 0x7f070015
			public const int wallet_hint_foreground_holo_dark = 2131165205;
			
			// aapt resource value: 0x7f070014
			public const int wallet_hint_foreground_holo_light = 2131165204;
			
			// aapt resource value: 0x7f070018
			public const int wallet_holo_blue_light = 2131165208;
			
			// aapt resource value: 0x7f070019
			public const int wallet_link_text_light = 2131165209;
			
			// aapt resource value: 0x7f070024
			public const int wallet_primary_text_holo_light = 2131165220;
			
			// aapt resource value: 0x7f070025
			public const int wallet_secondary_text_holo_dark = 2131165221;
			
			// aapt resource value: 0x7f070026
			public const int CandyPink = 2131165222;
			
			// aapt resource value: 0x7f070027
			public const int MaterialBlueBright = 2131165223;
			
			// aapt resource value: 0x7f070028
			public const int MaterialBlueDark = 2131165224;
			
			// aapt resource value: 0x7f070029
			public const int PaleVioletRed = 2131165225;
			
			// aapt resource value: 0x7f07002a
			public const int Primary = 2131165226;
			
			// aapt resource value: 0x7f07002b
			public const int ScreenBackgroundGray = 2131165227;
			
			// aapt resource value: 0x7f07002c
			public const int colorAccent = 2131165228;
			
			// aapt resource value: 0x7f07002d
			public const int colorPrimaryDark = 2131165229;
			
			// aapt resource value: 0x7f07002e
			public const int darkgrey = 2131165230;
			
			// aapt resource value: 0x7f07002f
			public const int green_text = 2131165231;
			
			// aapt resource value: 0x7f070030
			public const int primary = 2131165232;
			
			// aapt resource value: 0x7f070031
			public const int primaryDark = 2131165233;
			
			// aapt resource value: 0x7f070032
			public const int pull_to_refresh_first_color = 2131165234;
			
			// aapt resource value: 0x7f070033
			public const int pull_to_refresh_second_color = 2131165235;
			
			// aapt resource value: 0x7f070034
			public const int refresh_progress_1 = 2131165236;
			
			// aapt resource value: 0x7f070035
			public const int refresh_progress_2 = 2131165237;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			// aapt resource value: 0x7f080002
			public const int abc_action_bar_default_height = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int abc_action_bar_icon_vertical_padding = 2131230723;
			
			// aapt resource value: 0x7f08000a
			public const int abc_action_bar_progress_bar_size = 2131230730;
			
			// aapt resource value: 0x7f080009
			public const int abc_action_bar_stacked_max_height = 2131230729;
			
			// aapt resource value: 0x7f080001
			public const int abc_action_bar_stacked_tab_max_width = 2131230721;
			
			// aapt resource value: 0x7f080007
			public const int abc_action_bar_subtitle_bottom_margin = 2131230727;
			
			// aapt resource value: 0x7f080005
			public const int abc_action_bar_subtitle_text_size = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int abc_action_bar_subtitle_top_margin = 2131230726;
			
			// aapt resource value: 0x7f080004
			public const int abc_action_bar_title_text_size = 2131230724;
			
			// aapt resource value: 0x7f080008
			public const int abc_action_button_min_width = 2131230728;
			
			// aapt resource value: 0x7f080000
			public const int abc_config_prefDialogWidth = 2131230720;
			
			// aapt resource value: 0x7f080010
			public const int abc_dropdownitem_icon_width = 2131230736;
			
			// aapt resource value: 0x7f08000e
			public const int abc_dropdownitem_text_padding_left = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int abc_dropdownitem_text_padding_right = 2131230735;
			
			// aapt resource value: 0x7f08000b
			public const int abc_panel_menu_list_width = 2131230731;
			
			// aapt resource value: 0x7f08000d
			public const int abc_search_view_preferred_width = 2131230733;
			
			// aapt resource value: 0x7f08000c
			public const int abc_search_view_text_min_width = 2131230732;
			
			// aapt resource value: 0x7f080015
			public const int activity_horizontal_margin = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int activity_vertical_margin = 2131230742;
			
			// aapt resource value: 0x7f080013
			public const int dialog_fixed_height_major = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int dialog_fixed_height_minor = 2131230740;
			
			// aapt resource value: 0x7f080011
			public const int dialog_fixed_width_major = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int dialog_fixed_width_minor = 2131230738;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int abc_ab_bottom_solid_dark_holo = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int abc_ab_bottom_solid_light_holo = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int abc_ab_bottom_transparent_dark_holo = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int abc_ab_bottom_transparent_light_holo = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int abc_ab_share_pack_holo_dark = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int abc_ab_share_pack_holo_light = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int abc_ab_solid_dark_holo = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int abc_ab_solid_light_holo = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int abc_ab_stacked_solid_dark_holo = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int abc_ab_stacked_solid_light_holo = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int abc_ab_stacked_transparent_dark_holo = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int abc_ab_stacked_transparent_light_holo = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_ab_transparent_dark_holo = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_ab_transparent_light_holo = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_cab_background_bottom_holo_dark = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_bottom_holo_light = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_cab_background_top_holo_dark = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_cab_background_top_holo_light = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_ic_ab_back_holo_dark = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_ic_ab_back_holo_light = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_ic_cab_done_holo_dark = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_ic_cab_done_holo_light = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ic_clear = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ic_clear_disabled = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ic_clear_holo_light = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ic_clear_normal = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_ic_clear_search_api_disabled_holo_light = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_ic_clear_search_api_holo_light = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_ic_commit_search_api_holo_dark = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_ic_commit_search_api_holo_light = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_go = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_go_search_api_holo_light = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_menu_moreoverflow_normal_holo_dark = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_menu_moreoverflow_normal_holo_light = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_menu_share_holo_dark = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_menu_share_holo_light = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_search = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_search_api_holo_light = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_ic_voice_search = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_ic_voice_search_api_holo_light = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_item_background_holo_dark = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_item_background_holo_light = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_list_divider_holo_dark = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_list_divider_holo_light = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_list_focused_holo = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_list_longpressed_holo = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_list_pressed_holo_dark = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_list_pressed_holo_light = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_list_selector_background_transition_holo_dark = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_list_selector_background_transition_holo_light = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_list_selector_disabled_holo_dark = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_list_selector_disabled_holo_light = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_list_selector_holo_dark = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_list_selector_holo_light = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_menu_dropdown_panel_holo_dark = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_menu_dropdown_panel_holo_light = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_menu_hardkey_panel_holo_dark = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_menu_hardkey_panel_holo_light = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_search_dropdown_dark = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_search_dropdown_light = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_spinner_ab_default_holo_dark = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_spinner_ab_default_holo_light = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_spinner_ab_disabled_holo_dark = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_spinner_ab_disabled_holo_light = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_spinner_ab_focused_holo_dark = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_spinner_ab_focused_holo_light = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_spinner_ab_holo_dark = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_spinner_ab_holo_light = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_spinner_ab_pressed_holo_dark = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_spinner_ab_pressed_holo_light = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_tab_indicator_ab_holo = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_tab_selected_focused_holo = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_tab_selected_holo = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_tab_selected_pressed_holo = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_tab_unselected_pressed_holo = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int abc_textfield_search_default_holo_dark = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int abc_textfield_search_default_holo_light = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int abc_textfield_search_right_default_holo_dark = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int abc_textfield_search_right_default_holo_light = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int abc_textfield_search_right_selected_holo_dark = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int abc_textfield_search_right_selected_holo_light = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int abc_textfield_search_selected_holo_dark = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int abc_textfield_search_selected_holo_light = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int abc_textfield_searchview_holo_dark = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int abc_textfield_searchview_holo_light = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int abc_textfield_searchview_right_holo_dark = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int abc_textfield_searchview_right_holo_light = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int addsite = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int appbasetheme_activated_background_holo_light = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int appbasetheme_btn_check_holo_light = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int appbasetheme_btn_check_off_disabled_focused_holo_light = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int appbasetheme_btn_check_off_disabled_holo_light = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int appbasetheme_btn_check_off_focused_holo_light = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int appbasetheme_btn_check_off_holo_light = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int appbasetheme_btn_check_off_pressed_holo_light = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int appbasetheme_btn_check_on_disabled_focused_holo_light = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int appbasetheme_btn_check_on_disabled_holo_light = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int appbasetheme_btn_check_on_focused_holo_light = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int appbasetheme_btn_check_on_holo_light = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int appbasetheme_btn_check_on_pressed_holo_light = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int appbasetheme_btn_default_disabled_focused_holo_light = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int appbasetheme_btn_default_disabled_holo_light = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int appbasetheme_btn_default_focused_holo_light = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int appbasetheme_btn_default_holo_light = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int appbasetheme_btn_default_normal_holo_light = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int appbasetheme_btn_default_pressed_holo_light = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int appbasetheme_btn_radio_holo_light = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int appbasetheme_btn_radio_off_disabled_focused_holo_light = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int appbasetheme_btn_radio_off_disabled_holo_light = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int appbasetheme_btn_radio_off_focused_holo_light = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int appbasetheme_btn_radio_off_holo_light = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int appbasetheme_btn_radio_off_pressed_holo_light = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int appbasetheme_btn_radio_on_disabled_focused_holo_light = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int appbasetheme_btn_radio_on_disabled_holo_light = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int appbasetheme_btn_radio_on_focused_holo_light = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int appbasetheme_btn_radio_on_holo_light = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int appbasetheme_btn_radio_on_pressed_holo_light = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int appbasetheme_edit_text_holo_light = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int appbasetheme_fastscroll_thumb_default_holo = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int appbasetheme_fastscroll_thumb_holo = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int appbasetheme_fastscroll_thumb_pressed_holo = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int appbasetheme_ic_navigation_drawer = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int appbasetheme_item_background_holo_light = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int appbasetheme_list_activated_holo = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int appbasetheme_list_focused_holo = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int appbasetheme_list_longpressed_holo = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int appbasetheme_list_pressed_holo_light = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int appbasetheme_list_selector_background_transition_holo_light = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int appbasetheme_list_selector_disabled_holo_light = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int appbasetheme_list_selector_holo_light = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int appbasetheme_progress_bg_holo_light = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int appbasetheme_progress_horizontal_holo_light = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int appbasetheme_progress_indeterminate_horizontal_holo_light = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int appbasetheme_progress_primary_holo_light = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int appbasetheme_progress_secondary_holo_light = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int appbasetheme_progressbar_indeterminate_holo1 = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int appbasetheme_progressbar_indeterminate_holo2 = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int appbasetheme_progressbar_indeterminate_holo3 = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int appbasetheme_progressbar_indeterminate_holo4 = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int appbasetheme_progressbar_indeterminate_holo5 = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int appbasetheme_progressbar_indeterminate_holo6 = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int appbasetheme_progressbar_indeterminate_holo7 = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int appbasetheme_progressbar_indeterminate_holo8 = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int appbasetheme_spinner_background_holo_light = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int appbasetheme_spinner_default_holo_light = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int appbasetheme_spinner_disabled_holo_light = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int appbasetheme_spinner_focused_holo_light = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int appbasetheme_spinner_pressed_holo_light = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int appbasetheme_text_select_handle_left = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int appbasetheme_text_select_handle_middle = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int appbasetheme_text_select_handle_right = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int appbasetheme_textfield_activated_holo_light = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int appbasetheme_textfield_default_holo_light = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int appbasetheme_textfield_disabled_focused_holo_light = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int appbasetheme_textfield_disabled_holo_light = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int appbasetheme_textfield_focused_holo_light = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int arrow_left = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int arrow_right = 2130837661;
			
			// aapt resource value: 0x7f02009e
			public const int bottom_bar = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int browser = 2130837663;
			
			// aapt resource value: 0x7f0200a0
			public const int catalog = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int catalog_active = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int common_signin_btn_icon_dark = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int common_signin_btn_icon_disabled_dark = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int common_signin_btn_icon_disabled_focus_dark = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int common_signin_btn_icon_disabled_focus_light = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int common_signin_btn_icon_disabled_light = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int common_signin_btn_icon_focus_dark = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int common_signin_btn_icon_focus_light = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int common_signin_btn_icon_light = 2130837673;
			
			// aapt resource value: 0x7f0200aa
			public const int common_signin_btn_icon_normal_dark = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int common_signin_btn_icon_normal_light = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int common_signin_btn_icon_pressed_dark = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int common_signin_btn_icon_pressed_light = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int common_signin_btn_text_dark = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int common_signin_btn_text_disabled_dark = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int common_signin_btn_text_disabled_focus_dark = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int common_signin_btn_text_disabled_focus_light = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int common_signin_btn_text_disabled_light = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int common_signin_btn_text_focus_dark = 2130837683;
			
			// aapt resource value: 0x7f0200b4
			public const int common_signin_btn_text_focus_light = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int common_signin_btn_text_light = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int common_signin_btn_text_normal_dark = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int common_signin_btn_text_normal_light = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int common_signin_btn_text_pressed_dark = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int common_signin_btn_text_pressed_light = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int done = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int drag = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int fav = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int fav_active = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int favorites_icon = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int ic_menu_share = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int ic_plusone_medium_off_client = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int ic_plusone_small_off_client = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int ic_plusone_standard_off_client = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int ic_plusone_tall_off_client = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int Icon = 2130837700;
			
			// aapt resource value: 0x7f0200c5
			public const int launcher_icon = 2130837701;
			
			// aapt resource value: 0x7f0200c6
			public const int list = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int list_active = 2130837703;
			
			// aapt resource value: 0x7f0200c8
			public const int logo = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int module_blog = 2130837705;
			
			// aapt resource value: 0x7f0200ca
			public const int module_board = 2130837706;
			
			// aapt resource value: 0x7f0200cb
			public const int module_dir = 2130837707;
			
			// aapt resource value: 0x7f0200cc
			public const int module_forum = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int module_generic = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int module_load = 2130837710;
			
			// aapt resource value: 0x7f0200cf
			public const int module_news = 2130837711;
			
			// aapt resource value: 0x7f0200d0
			public const int module_photo = 2130837712;
			
			// aapt resource value: 0x7f0200d1
			public const int module_privatemessages = 2130837713;
			
			// aapt resource value: 0x7f0200d2
			public const int module_publ = 2130837714;
			
			// aapt resource value: 0x7f0200d3
			public const int module_stuff = 2130837715;
			
			// aapt resource value: 0x7f0200d4
			public const int module_video = 2130837716;
			
			// aapt resource value: 0x7f0200d5
			public const int powered_by_google_dark = 2130837717;
			
			// aapt resource value: 0x7f0200d6
			public const int powered_by_google_light = 2130837718;
			
			// aapt resource value: 0x7f0200d7
			public const int read = 2130837719;
			
			// aapt resource value: 0x7f0200d8
			public const int remove = 2130837720;
			
			// aapt resource value: 0x7f0200d9
			public const int settings = 2130837721;
			
			// aapt resource value: 0x7f0200da
			public const int settings_menu = 2130837722;
			
			// aapt resource value: 0x7f0200db
			public const int splash = 2130837723;
			
			// aapt resource value: 0x7f0200dc
			public const int unfav = 2130837724;
			
			// aapt resource value: 0x7f0200dd
			public const int unread = 2130837725;
			
			// aapt resource value: 0x7f0200de
			public const int update = 2130837726;
			
			// aapt resource value: 0x7f0200df
			public const int catalog_page_btn = 2130837727;
			
			// aapt resource value: 0x7f0200e0
			public const int catalog_page_btn_selected = 2130837728;
			
			// aapt resource value: 0x7f0200e1
			public const int favorites_page_btn = 2130837729;
			
			// aapt resource value: 0x7f0200e2
			public const int favorites_page_btn_selected = 2130837730;
			
			// aapt resource value: 0x7f0200e3
			public const int ic_done_18dp = 2130837731;
			
			// aapt resource value: 0x7f0200e4
			public const int ic_mystar = 2130837732;
			
			// aapt resource value: 0x7f0200e5
			public const int ic_small_checked_db = 2130837733;
			
			// aapt resource value: 0x7f0200e6
			public const int ic_small_favorited = 2130837734;
			
			// aapt resource value: 0x7f0200e7
			public const int ic_small_notfavorited = 2130837735;
			
			// aapt resource value: 0x7f0200e8
			public const int ic_small_unchecked = 2130837736;
			
			// aapt resource value: 0x7f0200e9
			public const int module_custom = 2130837737;
			
			// aapt resource value: 0x7f0200ea
			public const int navigate_plus = 2130837738;
			
			// aapt resource value: 0x7f0200eb
			public const int site_icon_default = 2130837739;
			
			// aapt resource value: 0x7f0200ec
			public const int sites_list_page_btn = 2130837740;
			
			// aapt resource value: 0x7f0200ed
			public const int sites_list_page_btn_selected = 2130837741;
			
			// aapt resource value: 0x7f0200ee
			public const int twotone_ic_home_white_24 = 2130837742;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0a00af
			public const int AddSite = 2131361967;
			
			// aapt resource value: 0x7f0a00b4
			public const int AddSiteMenuItem = 2131361972;
			
			// aapt resource value: 0x7f0a00b0
			public const int AddToFavorites = 2131361968;
			
			// aapt resource value: 0x7f0a00aa
			public const int AppSettings = 2131361962;
			
			// aapt resource value: 0x7f0a0055
			public const int CatalogLanguageTextView = 2131361877;
			
			// aapt resource value: 0x7f0a004e
			public const int CategoryIcon = 2131361870;
			
			// aapt resource value: 0x7f0a004f
			public const int CategoryTitle = 2131361871;
			
			// aapt resource value: 0x7f0a00b3
			public const int ChangeReadStatus = 2131361971;
			
			// aapt resource value: 0x7f0a00ad
			public const int ComposeNewMessage = 2131361965;
			
			// aapt resource value: 0x7f0a00ae
			public const int DeleteMessage = 2131361966;
			
			// aapt resource value: 0x7f0a0057
			public const int EmptyListTextView = 2131361879;
			
			// aapt resource value: 0x7f0a0051
			public const int FavIcon = 2131361873;
			
			// aapt resource value: 0x7f0a0098
			public const int FavStateButton = 2131361944;
			
			// aapt resource value: 0x7f0a0061
			public const int FaviconImageView = 2131361889;
			
			// aapt resource value: 0x7f0a0064
			public const int FavoritesImage = 2131361892;
			
			// aapt resource value: 0x7f0a009a
			public const int FeedActiveCheckBox = 2131361946;
			
			// aapt resource value: 0x7f0a0093
			public const int FeedContent = 2131361939;
			
			// aapt resource value: 0x7f0a0063
			public const int FeedDescription = 2131361891;
			
			// aapt resource value: 0x7f0a0082
			public const int FeedDisplayName = 2131361922;
			
			// aapt resource value: 0x7f0a0068
			public const int FeedInfoGroup = 2131361896;
			
			// aapt resource value: 0x7f0a005f
			public const int FeedLayout = 2131361887;
			
			// aapt resource value: 0x7f0a0067
			public const int FeedModuleTitle = 2131361895;
			
			// aapt resource value: 0x7f0a009b
			public const int FeedModuleType = 2131361947;
			
			// aapt resource value: 0x7f0a0060
			public const int FeedTitle = 2131361888;
			
			// aapt resource value: 0x7f0a00a2
			public const int FeedsList = 2131361954;
			
			// aapt resource value: 0x7f0a007b
			public const int Footer = 2131361915;
			
			// aapt resource value: 0x7f0a006b
			public const int ForumCategoryItemsLayout = 2131361899;
			
			// aapt resource value: 0x7f0a006c
			public const int ForumItemCheckBox = 2131361900;
			
			// aapt resource value: 0x7f0a0073
			public const int ForumName = 2131361907;
			
			// aapt resource value: 0x7f0a0072
			public const int ForumNameTv = 2131361906;
			
			// aapt resource value: 0x7f0a006d
			public const int ForumPostAuthor = 2131361901;
			
			// aapt resource value: 0x7f0a006e
			public const int ForumPostPubDate = 2131361902;
			
			// aapt resource value: 0x7f0a006f
			public const int ForumPostText = 2131361903;
			
			// aapt resource value: 0x7f0a007a
			public const int ForumPostsListView = 2131361914;
			
			// aapt resource value: 0x7f0a0099
			public const int ForumSettings = 2131361945;
			
			// aapt resource value: 0x7f0a0071
			public const int ForumTopicDescription = 2131361905;
			
			// aapt resource value: 0x7f0a0070
			public const int ForumTopicTitle = 2131361904;
			
			// aapt resource value: 0x7f0a0081
			public const int ForumsList = 2131361921;
			
			// aapt resource value: 0x7f0a0083
			public const int FrameContainer = 2131361923;
			
			// aapt resource value: 0x7f0a008e
			public const int FromTextView = 2131361934;
			
			// aapt resource value: 0x7f0a00a0
			public const int GetPrivateMessages = 2131361952;
			
			// aapt resource value: 0x7f0a006a
			public const int GroupCheckbox = 2131361898;
			
			// aapt resource value: 0x7f0a007c
			public const int ImageView = 2131361916;
			
			// aapt resource value: 0x7f0a0079
			public const int LastReplyAuthor = 2131361913;
			
			// aapt resource value: 0x7f0a0078
			public const int LastReplyAuthorTv = 2131361912;
			
			// aapt resource value: 0x7f0a0077
			public const int LastReplyDate = 2131361911;
			
			// aapt resource value: 0x7f0a0076
			public const int LastReplyDateTv = 2131361910;
			
			// aapt resource value: 0x7f0a00a1
			public const int LoadRssFeeds = 2131361953;
			
			// aapt resource value: 0x7f0a00b5
			public const int ManageSitesList = 2131361973;
			
			// aapt resource value: 0x7f0a00a9
			public const int MarkAllRead = 2131361961;
			
			// aapt resource value: 0x7f0a0090
			public const int MessageBody = 2131361936;
			
			// aapt resource value: 0x7f0a005d
			public const int MessageEdit = 2131361885;
			
			// aapt resource value: 0x7f0a005c
			public const int MessageTextView = 2131361884;
			
			// aapt resource value: 0x7f0a00a7
			public const int MigrationLayout = 2131361959;
			
			// aapt resource value: 0x7f0a0065
			public const int ModuleIcon = 2131361893;
			
			// aapt resource value: 0x7f0a00a4
			public const int NewEntriesAndMessages = 2131361956;
			
			// aapt resource value: 0x7f0a0066
			public const int NewItemsCount = 2131361894;
			
			// aapt resource value: 0x7f0a007f
			public const int NextButton = 2131361919;
			
			// aapt resource value: 0x7f0a009f
			public const int NotifyOnNewEntries = 2131361951;
			
			// aapt resource value: 0x7f0a00ab
			public const int OpenInBrowser = 2131361963;
			
			// aapt resource value: 0x7f0a007d
			public const int PageCountTextView = 2131361917;
			
			// aapt resource value: 0x7f0a008d
			public const int Pager = 2131361933;
			
			// aapt resource value: 0x7f0a007e
			public const int PrevButton = 2131361918;
			
			// aapt resource value: 0x7f0a008a
			public const int PrivateMessage = 2131361930;
			
			// aapt resource value: 0x7f0a0062
			public const int PubDate = 2131361890;
			
			// aapt resource value: 0x7f0a0097
			public const int ReadStateButton = 2131361943;
			
			// aapt resource value: 0x7f0a0094
			public const int Recepient = 2131361940;
			
			// aapt resource value: 0x7f0a0059
			public const int RecepientNameEdit = 2131361881;
			
			// aapt resource value: 0x7f0a0058
			public const int RecepientTextView = 2131361880;
			
			// aapt resource value: 0x7f0a00b1
			public const int RemoveFromFavorites = 2131361969;
			
			// aapt resource value: 0x7f0a009c
			public const int RemoveFromSitesList = 2131361948;
			
			// aapt resource value: 0x7f0a0075
			public const int RepliesCount = 2131361909;
			
			// aapt resource value: 0x7f0a0074
			public const int RepliesTv = 2131361908;
			
			// aapt resource value: 0x7f0a0092
			public const int ReplyText = 2131361938;
			
			// aapt resource value: 0x7f0a00ac
			public const int Save = 2131361964;
			
			// aapt resource value: 0x7f0a005e
			public const int SendButton = 2131361886;
			
			// aapt resource value: 0x7f0a008f
			public const int Sender = 2131361935;
			
			// aapt resource value: 0x7f0a00b2
			public const int Share = 2131361970;
			
			// aapt resource value: 0x7f0a0080
			public const int ShowForumsLabel = 2131361920;
			
			// aapt resource value: 0x7f0a0096
			public const int SingleRssItemFooter = 2131361942;
			
			// aapt resource value: 0x7f0a0095
			public const int SingleRssItemRoot = 2131361941;
			
			// aapt resource value: 0x7f0a0053
			public const int SiteDescription = 2131361875;
			
			// aapt resource value: 0x7f0a0052
			public const int SiteDisplayName = 2131361874;
			
			// aapt resource value: 0x7f0a009e
			public const int SiteDisplayNameEdit = 2131361950;
			
			// aapt resource value: 0x7f0a009d
			public const int SiteSettings = 2131361949;
			
			// aapt resource value: 0x7f0a0054
			public const int SiteStatus = 2131361876;
			
			// aapt resource value: 0x7f0a00a3
			public const int SitesListHeader = 2131361955;
			
			// aapt resource value: 0x7f0a00a5
			public const int SitesListHeaderSeparator = 2131361957;
			
			// aapt resource value: 0x7f0a008b
			public const int Subject = 2131361931;
			
			// aapt resource value: 0x7f0a005b
			public const int SubjectEdit = 2131361883;
			
			// aapt resource value: 0x7f0a005a
			public const int SubjectTextView = 2131361882;
			
			// aapt resource value: 0x7f0a0056
			public const int SwipeRefreshLayout = 2131361878;
			
			// aapt resource value: 0x7f0a00a8
			public const int Update = 2131361960;
			
			// aapt resource value: 0x7f0a0069
			public const int UpdatingIndicator = 2131361897;
			
			// aapt resource value: 0x7f0a008c
			public const int User = 2131361932;
			
			// aapt resource value: 0x7f0a002e
			public const int action_bar = 2131361838;
			
			// aapt resource value: 0x7f0a0001
			public const int action_bar_activity_content = 2131361793;
			
			// aapt resource value: 0x7f0a002d
			public const int action_bar_container = 2131361837;
			
			// aapt resource value: 0x7f0a0031
			public const int action_bar_overlay_layout = 2131361841;
			
			// aapt resource value: 0x7f0a002c
			public const int action_bar_root = 2131361836;
			
			// aapt resource value: 0x7f0a0035
			public const int action_bar_subtitle = 2131361845;
			
			// aapt resource value: 0x7f0a0034
			public const int action_bar_title = 2131361844;
			
			// aapt resource value: 0x7f0a002f
			public const int action_context_bar = 2131361839;
			
			// aapt resource value: 0x7f0a0002
			public const int action_menu_divider = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int action_menu_presenter = 2131361795;
			
			// aapt resource value: 0x7f0a0036
			public const int action_mode_close_button = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public const int activity_chooser_view_content = 2131361847;
			
			// aapt resource value: 0x7f0a000f
			public const int always = 2131361807;
			
			// aapt resource value: 0x7f0a0016
			public const int beginning = 2131361814;
			
			// aapt resource value: 0x7f0a0026
			public const int book_now = 2131361830;
			
			// aapt resource value: 0x7f0a0022
			public const int buyButton = 2131361826;
			
			// aapt resource value: 0x7f0a0027
			public const int buy_now = 2131361831;
			
			// aapt resource value: 0x7f0a0028
			public const int buy_with_google = 2131361832;
			
			// aapt resource value: 0x7f0a0089
			public const int catalogListBtn = 2131361929;
			
			// aapt resource value: 0x7f0a003f
			public const int checkbox = 2131361855;
			
			// aapt resource value: 0x7f0a0029
			public const int classic = 2131361833;
			
			// aapt resource value: 0x7f0a0010
			public const int collapseActionView = 2131361808;
			
			// aapt resource value: 0x7f0a003a
			public const int default_activity_button = 2131361850;
			
			// aapt resource value: 0x7f0a0014
			public const int dialog = 2131361812;
			
			// aapt resource value: 0x7f0a0009
			public const int disableHome = 2131361801;
			
			// aapt resource value: 0x7f0a0015
			public const int dropdown = 2131361813;
			
			// aapt resource value: 0x7f0a0042
			public const int edit_query = 2131361858;
			
			// aapt resource value: 0x7f0a0017
			public const int end = 2131361815;
			
			// aapt resource value: 0x7f0a0038
			public const int expand_activities_button = 2131361848;
			
			// aapt resource value: 0x7f0a003e
			public const int expanded_menu = 2131361854;
			
			// aapt resource value: 0x7f0a0088
			public const int favoritesListBtn = 2131361928;
			
			// aapt resource value: 0x7f0a0086
			public const int footer = 2131361926;
			
			// aapt resource value: 0x7f0a002a
			public const int grayscale = 2131361834;
			
			// aapt resource value: 0x7f0a001d
			public const int holo_dark = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public const int holo_light = 2131361822;
			
			// aapt resource value: 0x7f0a0000
			public const int home = 2131361792;
			
			// aapt resource value: 0x7f0a000a
			public const int homeAsUp = 2131361802;
			
			// aapt resource value: 0x7f0a001a
			public const int hybrid = 2131361818;
			
			// aapt resource value: 0x7f0a003c
			public const int icon = 2131361852;
			
			// aapt resource value: 0x7f0a0011
			public const int ifRoom = 2131361809;
			
			// aapt resource value: 0x7f0a0039
			public const int image = 2131361849;
			
			// aapt resource value: 0x7f0a0084
			public const int imageView = 2131361924;
			
			// aapt resource value: 0x7f0a0050
			public const int linearLayout = 2131361872;
			
			// aapt resource value: 0x7f0a0006
			public const int listMode = 2131361798;
			
			// aapt resource value: 0x7f0a003b
			public const int list_item = 2131361851;
			
			// aapt resource value: 0x7f0a0024
			public const int match_parent = 2131361828;
			
			// aapt resource value: 0x7f0a0018
			public const int middle = 2131361816;
			
			// aapt resource value: 0x7f0a002b
			public const int monochrome = 2131361835;
			
			// aapt resource value: 0x7f0a0012
			public const int never = 2131361810;
			
			// aapt resource value: 0x7f0a0019
			public const int none = 2131361817;
			
			// aapt resource value: 0x7f0a0007
			public const int normal = 2131361799;
			
			// aapt resource value: 0x7f0a0085
			public const int pager = 2131361925;
			
			// aapt resource value: 0x7f0a001f
			public const int production = 2131361823;
			
			// aapt resource value: 0x7f0a0004
			public const int progress_circular = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int progress_horizontal = 2131361797;
			
			// aapt resource value: 0x7f0a0041
			public const int radio = 2131361857;
			
			// aapt resource value: 0x7f0a0020
			public const int sandbox = 2131361824;
			
			// aapt resource value: 0x7f0a001b
			public const int satellite = 2131361819;
			
			// aapt resource value: 0x7f0a0044
			public const int search_badge = 2131361860;
			
			// aapt resource value: 0x7f0a0043
			public const int search_bar = 2131361859;
			
			// aapt resource value: 0x7f0a0045
			public const int search_button = 2131361861;
			
			// aapt resource value: 0x7f0a004a
			public const int search_close_btn = 2131361866;
			
			// aapt resource value: 0x7f0a0046
			public const int search_edit_frame = 2131361862;
			
			// aapt resource value: 0x7f0a004c
			public const int search_go_btn = 2131361868;
			
			// aapt resource value: 0x7f0a0047
			public const int search_mag_icon = 2131361863;
			
			// aapt resource value: 0x7f0a0048
			public const int search_plate = 2131361864;
			
			// aapt resource value: 0x7f0a0049
			public const int search_src_text = 2131361865;
			
			// aapt resource value: 0x7f0a004d
			public const int search_voice_btn = 2131361869;
			
			// aapt resource value: 0x7f0a0023
			public const int selectionDetails = 2131361827;
			
			// aapt resource value: 0x7f0a0040
			public const int shortcut = 2131361856;
			
			// aapt resource value: 0x7f0a000b
			public const int showCustom = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public const int showHome = 2131361804;
			
			// aapt resource value: 0x7f0a000d
			public const int showTitle = 2131361805;
			
			// aapt resource value: 0x7f0a0087
			public const int sitesListBtn = 2131361927;
			
			// aapt resource value: 0x7f0a00a6
			public const int splashImageView = 2131361958;
			
			// aapt resource value: 0x7f0a0030
			public const int split_action_bar = 2131361840;
			
			// aapt resource value: 0x7f0a0021
			public const int strict_sandbox = 2131361825;
			
			// aapt resource value: 0x7f0a004b
			public const int submit_area = 2131361867;
			
			// aapt resource value: 0x7f0a0008
			public const int tabMode = 2131361800;
			
			// aapt resource value: 0x7f0a001c
			public const int terrain = 2131361820;
			
			// aapt resource value: 0x7f0a0091
			public const int textView = 2131361937;
			
			// aapt resource value: 0x7f0a003d
			public const int title = 2131361853;
			
			// aapt resource value: 0x7f0a0032
			public const int top_action_bar = 2131361842;
			
			// aapt resource value: 0x7f0a0033
			public const int up = 2131361843;
			
			// aapt resource value: 0x7f0a000e
			public const int useLogo = 2131361806;
			
			// aapt resource value: 0x7f0a0013
			public const int withText = 2131361811;
			
			// aapt resource value: 0x7f0a0025
			public const int wrap_content = 2131361829;
			
			// aapt resource value: 0x7f0a00b6
			public const int EmptyList = 2131361974;
			
			// aapt resource value: 0x7f0a00b7
			public const int EmptyView = 2131361975;
			
			// aapt resource value: 0x7f0a00b8
			public const int FullDesc = 2131361976;
			
			// aapt resource value: 0x7f0a00b9
			public const int MarkAllAsRead = 2131361977;
			
			// aapt resource value: 0x7f0a00ba
			public const int MarkAllAsReadItem = 2131361978;
			
			// aapt resource value: 0x7f0a00bb
			public const int MenuItemForumSettings = 2131361979;
			
			// aapt resource value: 0x7f0a00bc
			public const int MenuItemMarkAllAsRead = 2131361980;
			
			// aapt resource value: 0x7f0a00bd
			public const int MenuItemReload = 2131361981;
			
			// aapt resource value: 0x7f0a00be
			public const int MsgDate = 2131361982;
			
			// aapt resource value: 0x7f0a00bf
			public const int NewsTitleTextView = 2131361983;
			
			// aapt resource value: 0x7f0a00c0
			public const int PmTitleTextView = 2131361984;
			
			// aapt resource value: 0x7f0a00c1
			public const int PubDateTime = 2131361985;
			
			// aapt resource value: 0x7f0a00c2
			public const int RefreshMessagesList = 2131361986;
			
			// aapt resource value: 0x7f0a00c3
			public const int RemoveItem = 2131361987;
			
			// aapt resource value: 0x7f0a00c4
			public const int ReplyEdit = 2131361988;
			
			// aapt resource value: 0x7f0a00c5
			public const int ShareListItem = 2131361989;
			
			// aapt resource value: 0x7f0a00c6
			public const int Title = 2131361990;
			
			// aapt resource value: 0x7f0a00c7
			public const int UserName = 2131361991;
			
			// aapt resource value: 0x7f0a00c8
			public const int action_add_feed_to_db = 2131361992;
			
			// aapt resource value: 0x7f0a00c9
			public const int action_mark_all_as_read = 2131361993;
			
			// aapt resource value: 0x7f0a00ca
			public const int action_settings_app = 2131361994;
			
			// aapt resource value: 0x7f0a00cb
			public const int action_settings_site = 2131361995;
			
			// aapt resource value: 0x7f0a00cc
			public const int action_update_rss = 2131361996;
			
			// aapt resource value: 0x7f0a00cd
			public const int addToFavorites = 2131361997;
			
			// aapt resource value: 0x7f0a00ce
			public const int add_new_rss = 2131361998;
			
			// aapt resource value: 0x7f0a00cf
			public const int appsettings = 2131361999;
			
			// aapt resource value: 0x7f0a00d0
			public const int catalogSiteDescription = 2131362000;
			
			// aapt resource value: 0x7f0a00d1
			public const int catalogSiteFavicon = 2131362001;
			
			// aapt resource value: 0x7f0a00d2
			public const int catalogSiteStatus = 2131362002;
			
			// aapt resource value: 0x7f0a00d3
			public const int catalogSiteTitle = 2131362003;
			
			// aapt resource value: 0x7f0a00d4
			public const int catalog_btn = 2131362004;
			
			// aapt resource value: 0x7f0a00d5
			public const int catalogsIcon = 2131362005;
			
			// aapt resource value: 0x7f0a00d6
			public const int catalogsName = 2131362006;
			
			// aapt resource value: 0x7f0a00d7
			public const int checkBoxListItemAdditionalInfoTextView = 2131362007;
			
			// aapt resource value: 0x7f0a00d8
			public const int checkBoxListItemText = 2131362008;
			
			// aapt resource value: 0x7f0a00d9
			public const int dateTextView = 2131362009;
			
			// aapt resource value: 0x7f0a00da
			public const int deleteMessageMenuItem = 2131362010;
			
			// aapt resource value: 0x7f0a00db
			public const int deleteSiteButton = 2131362011;
			
			// aapt resource value: 0x7f0a00dc
			public const int delete_rss = 2131362012;
			
			// aapt resource value: 0x7f0a00dd
			public const int description = 2131362013;
			
			// aapt resource value: 0x7f0a00de
			public const int dialogIdTextView = 2131362014;
			
			// aapt resource value: 0x7f0a00df
			public const int edit_rss_source = 2131362015;
			
			// aapt resource value: 0x7f0a00e0
			public const int emptyList = 2131362016;
			
			// aapt resource value: 0x7f0a00e1
			public const int emptyListText = 2131362017;
			
			// aapt resource value: 0x7f0a00e2
			public const int faviconImageView = 2131362018;
			
			// aapt resource value: 0x7f0a00e3
			public const int favorites_btn = 2131362019;
			
			// aapt resource value: 0x7f0a00e4
			public const int feedItemPubDate = 2131362020;
			
			// aapt resource value: 0x7f0a00e5
			public const int feedItemTitle = 2131362021;
			
			// aapt resource value: 0x7f0a00e6
			public const int feedsRefreshLayout = 2131362022;
			
			// aapt resource value: 0x7f0a00e7
			public const int forum_posts_item_author = 2131362023;
			
			// aapt resource value: 0x7f0a00e8
			public const int forum_posts_item_date = 2131362024;
			
			// aapt resource value: 0x7f0a00e9
			public const int forum_posts_item_text = 2131362025;
			
			// aapt resource value: 0x7f0a00ea
			public const int forum_posts_list = 2131362026;
			
			// aapt resource value: 0x7f0a00eb
			public const int forum_setting_list = 2131362027;
			
			// aapt resource value: 0x7f0a00ec
			public const int forum_settings_category_sub_item_cb = 2131362028;
			
			// aapt resource value: 0x7f0a00ed
			public const int forum_settings_category_subitems = 2131362029;
			
			// aapt resource value: 0x7f0a00ee
			public const int forum_settings_category_title = 2131362030;
			
			// aapt resource value: 0x7f0a00ef
			public const int forum_settings_done = 2131362031;
			
			// aapt resource value: 0x7f0a00f0
			public const int fragment_content = 2131362032;
			
			// aapt resource value: 0x7f0a00f1
			public const int header = 2131362033;
			
			// aapt resource value: 0x7f0a00f2
			public const int headerSeparator = 2131362034;
			
			// aapt resource value: 0x7f0a00f3
			public const int in_favorites_icon = 2131362035;
			
			// aapt resource value: 0x7f0a00f4
			public const int item_favorite_state = 2131362036;
			
			// aapt resource value: 0x7f0a00f5
			public const int item_read_state = 2131362037;
			
			// aapt resource value: 0x7f0a00f6
			public const int languageTextview = 2131362038;
			
			// aapt resource value: 0x7f0a00f7
			public const int main_root = 2131362039;
			
			// aapt resource value: 0x7f0a00f8
			public const int manage_sites = 2131362040;
			
			// aapt resource value: 0x7f0a00f9
			public const int menu_sites_list_action_save = 2131362041;
			
			// aapt resource value: 0x7f0a00fa
			public const int migrationNotification = 2131362042;
			
			// aapt resource value: 0x7f0a00fb
			public const int newEntriesCount = 2131362043;
			
			// aapt resource value: 0x7f0a00fc
			public const int newItemsCount = 2131362044;
			
			// aapt resource value: 0x7f0a00fd
			public const int newPrivateMessageView_messageEdit = 2131362045;
			
			// aapt resource value: 0x7f0a00fe
			public const int newPrivateMessageView_recepientEdit = 2131362046;
			
			// aapt resource value: 0x7f0a00ff
			public const int newPrivateMessageView_sendButton = 2131362047;
			
			// aapt resource value: 0x7f0a0100
			public const int newPrivateMessageView_subjectEdit = 2131362048;
			
			// aapt resource value: 0x7f0a012b
			public const int newSiteUrl = 2131362091;
			
			// aapt resource value: 0x7f0a0101
			public const int news_item_root = 2131362049;
			
			// aapt resource value: 0x7f0a0102
			public const int next_item_btn = 2131362050;
			
			// aapt resource value: 0x7f0a0103
			public const int openInBrowser = 2131362051;
			
			// aapt resource value: 0x7f0a0104
			public const int open_site_in_browser = 2131362052;
			
			// aapt resource value: 0x7f0a0105
			public const int pagination_next_btn = 2131362053;
			
			// aapt resource value: 0x7f0a0106
			public const int pagination_prev_btn = 2131362054;
			
			// aapt resource value: 0x7f0a0107
			public const int pagination_text = 2131362055;
			
			// aapt resource value: 0x7f0a0108
			public const int prev_item_btn = 2131362056;
			
			// aapt resource value: 0x7f0a0109
			public const int pubDate = 2131362057;
			
			// aapt resource value: 0x7f0a010a
			public const int pubDateTime = 2131362058;
			
			// aapt resource value: 0x7f0a010b
			public const int pullToRefresh = 2131362059;
			
			// aapt resource value: 0x7f0a010c
			public const int removeFromFavorites = 2131362060;
			
			// aapt resource value: 0x7f0a010d
			public const int rootElement = 2131362061;
			
			// aapt resource value: 0x7f0a010e
			public const int rssItemDescription = 2131362062;
			
			// aapt resource value: 0x7f0a010f
			public const int rssItemIsInFavorites = 2131362063;
			
			// aapt resource value: 0x7f0a0110
			public const int rssItemPubDateTime = 2131362064;
			
			// aapt resource value: 0x7f0a0111
			public const int rssItemTitle = 2131362065;
			
			// aapt resource value: 0x7f0a0112
			public const int savePageStateToDbMenuItem = 2131362066;
			
			// aapt resource value: 0x7f0a0113
			public const int settingsDownloadPrivateMessages = 2131362067;
			
			// aapt resource value: 0x7f0a0114
			public const int settingsFeedListScroller = 2131362068;
			
			// aapt resource value: 0x7f0a0115
			public const int settingsNotifyOnNewEntries = 2131362069;
			
			// aapt resource value: 0x7f0a0116
			public const int settingsSiteDisplayName = 2131362070;
			
			// aapt resource value: 0x7f0a0117
			public const int shareEntry = 2131362071;
			
			// aapt resource value: 0x7f0a0118
			public const int single_item_browser = 2131362072;
			
			// aapt resource value: 0x7f0a0119
			public const int single_item_share = 2131362073;
			
			// aapt resource value: 0x7f0a011a
			public const int siteDisplayName = 2131362074;
			
			// aapt resource value: 0x7f0a011b
			public const int siteFavicon = 2131362075;
			
			// aapt resource value: 0x7f0a011c
			public const int siteSettingsButton = 2131362076;
			
			// aapt resource value: 0x7f0a011d
			public const int site_favicon = 2131362077;
			
			// aapt resource value: 0x7f0a011e
			public const int sites_list_btn = 2131362078;
			
			// aapt resource value: 0x7f0a011f
			public const int subject = 2131362079;
			
			// aapt resource value: 0x7f0a0120
			public const int swipeLayout = 2131362080;
			
			// aapt resource value: 0x7f0a0121
			public const int swipeRefreshLayout = 2131362081;
			
			// aapt resource value: 0x7f0a0122
			public const int swipeRelativeLayout = 2131362082;
			
			// aapt resource value: 0x7f0a0123
			public const int swipe_container = 2131362083;
			
			// aapt resource value: 0x7f0a0124
			public const int swipe_refresh_layout = 2131362084;
			
			// aapt resource value: 0x7f0a0125
			public const int ucozForumFeedSettingsButton = 2131362085;
			
			// aapt resource value: 0x7f0a0126
			public const int update_rss = 2131362086;
			
			// aapt resource value: 0x7f0a0127
			public const int updating = 2131362087;
			
			// aapt resource value: 0x7f0a0128
			public const int user = 2131362088;
			
			// aapt resource value: 0x7f0a0129
			public const int userNameTextView = 2131362089;
			
			// aapt resource value: 0x7f0a012a
			public const int webViewContainer = 2131362090;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f090000
			public const int abc_max_action_buttons = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int google_play_services_version = 2131296257;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public const int abc_action_bar_decor = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int abc_action_bar_decor_include = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int abc_action_bar_decor_overlay = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int abc_action_bar_home = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int abc_action_bar_tab = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int abc_action_bar_tabbar = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int abc_action_bar_title_item = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int abc_action_bar_view_list_nav_layout = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int abc_action_menu_item_layout = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int abc_action_menu_layout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int abc_action_mode_bar = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int abc_action_mode_close_item = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int abc_activity_chooser_view = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int abc_activity_chooser_view_include = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int abc_activity_chooser_view_list_item = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int abc_expanded_menu_layout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int abc_list_menu_item_checkbox = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int abc_list_menu_item_icon = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int abc_list_menu_item_layout = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int abc_list_menu_item_radio = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int abc_popup_menu_item_layout = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int abc_search_dropdown_item_icons_2line = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int abc_search_view = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int abc_simple_decor = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int catalog_list_item = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int catalog_sites_list_item = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int CatalogList = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int ComposePrivateMessage = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int DraggableSitesList = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int favorites_list_item = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int feed_items_list_item = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int feeds_list_view_item = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int feeds_list_view_item_old = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int forum_group_header = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int forum_group_item = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int forum_post_item = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int forum_topics_list_item = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int ForumPostsList = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int ForumSettingsView = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int ForumTopicsListFooter = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int grouped_feed_header = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int grouped_feed_item = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int GroupedNewsLayout = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int LayoutWithList = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int Main = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int messages_list_item = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int PrivateMessages = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int ReceivedMessageView = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int RssItem = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int SentMessageView = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int SingleRssItem = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int site_settings_feed_item = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int sites_list_draggable_item = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int sites_list_view_item = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int sites_list_view_item_old = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int SiteSettings = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int SitesListView = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int Splash = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int support_simple_spinner_dropdown_item = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int CatalogItemView = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int ForumTopicsList = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int ForumTopicsListItem = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int ListProgressIndicator = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int ListViewWithSwipeRefresh = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int ListWithLoading = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int MainPage = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int MessagesListFragment = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int NewPrivateMessageView = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int ReceivedMessagePage = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int ReceivedSentMessagesPager = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int RssList = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int RssListItem = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int SentMessageListLayoutItem = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int SentMessagePage = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int checkbox_list_item_with_title = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int feed_group_row = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int feeditem = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int forum_posts_list = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int forum_posts_list_item = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int forum_setting_list = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int forum_settings_category_item = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int forum_settings_category_sub_item = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int fragment_sites_list = 2130903122;
			
			// aapt resource value: 0x7f030053
			public const int list = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int listitem_catalog_site = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int listview_sites_item = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int listview_sites_item_native = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int main_list_with_swiper = 2130903127;
			
			// aapt resource value: 0x7f030058
			public const int messageListItem = 2130903128;
			
			// aapt resource value: 0x7f030059
			public const int news_item = 2130903129;
			
			// aapt resource value: 0x7f03005a
			public const int privatemessage_item = 2130903130;
			
			// aapt resource value: 0x7f03005b
			public const int single_item_view = 2130903131;
			
			// aapt resource value: 0x7f03005c
			public const int site_edit_list_row = 2130903132;
			
			// aapt resource value: 0x7f03005d
			public const int site_list_menu = 2130903133;
			
			// aapt resource value: 0x7f03005e
			public const int site_settings = 2130903134;
			
			// aapt resource value: 0x7f03005f
			public const int splash = 2130903135;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Menu {
			
			// aapt resource value: 0x7f0e0000
			public const int FeedsListMenu = 2131623936;
			
			// aapt resource value: 0x7f0e0001
			public const int ForumPostsListMenu = 2131623937;
			
			// aapt resource value: 0x7f0e0002
			public const int ForumTopicsListMenu = 2131623938;
			
			// aapt resource value: 0x7f0e0003
			public const int MenuWithSaveItem = 2131623939;
			
			// aapt resource value: 0x7f0e0004
			public const int NewsFeedMenu = 2131623940;
			
			// aapt resource value: 0x7f0e0005
			public const int PrivateMessagesMenu = 2131623941;
			
			// aapt resource value: 0x7f0e0006
			public const int ReceivedMessagesContextMenu = 2131623942;
			
			// aapt resource value: 0x7f0e0007
			public const int RssItemsFromCatalogMenu = 2131623943;
			
			// aapt resource value: 0x7f0e0008
			public const int RssItemsListMenu = 2131623944;
			
			// aapt resource value: 0x7f0e0009
			public const int RssWebView = 2131623945;
			
			// aapt resource value: 0x7f0e000a
			public const int SentMessagesContextMenu = 2131623946;
			
			// aapt resource value: 0x7f0e000b
			public const int SingleRssItemFromDbMenu = 2131623947;
			
			// aapt resource value: 0x7f0e000c
			public const int SitesListContextMenu = 2131623948;
			
			// aapt resource value: 0x7f0e000d
			public const int SitesListMenu = 2131623949;
			
			// aapt resource value: 0x7f0e000e
			public const int AllReceivedMessagesContextMenu = 2131623950;
			
			// aapt resource value: 0x7f0e000f
			public const int FeedItem = 2131623951;
			
			// aapt resource value: 0x7f0e0010
			public const int NewsFeedViewOptions = 2131623952;
			
			// aapt resource value: 0x7f0e0011
			public const int PrivateMessagesOptions = 2131623953;
			
			// aapt resource value: 0x7f0e0012
			public const int RssWebViewMenu = 2131623954;
			
			// aapt resource value: 0x7f0e0013
			public const int activity_page_with_webview = 2131623955;
			
			// aapt resource value: 0x7f0e0014
			public const int edit_actionbar_menu = 2131623956;
			
			// aapt resource value: 0x7f0e0015
			public const int forum_posts_list_menu = 2131623957;
			
			// aapt resource value: 0x7f0e0016
			public const int forum_setting_menu = 2131623958;
			
			// aapt resource value: 0x7f0e0017
			public const int rss_list = 2131623959;
			
			// aapt resource value: 0x7f0e0018
			public const int rss_list_web = 2131623960;
			
			// aapt resource value: 0x7f0e0019
			public const int single_rss_item_menu = 2131623961;
			
			// aapt resource value: 0x7f0e001a
			public const int site_in_list = 2131623962;
			
			// aapt resource value: 0x7f0e001b
			public const int sites_list = 2131623963;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f0b007d
			public const int AddFeedToDb = 2131427453;
			
			// aapt resource value: 0x7f0b0032
			public const int AddSite = 2131427378;
			
			// aapt resource value: 0x7f0b005b
			public const int AddToFavorites = 2131427419;
			
			// aapt resource value: 0x7f0b0055
			public const int AddedToFavorites = 2131427413;
			
			// aapt resource value: 0x7f0b007e
			public const int AppSettings = 2131427454;
			
			// aapt resource value: 0x7f0b002e
			public const int ApplicationName = 2131427374;
			
			// aapt resource value: 0x7f0b004f
			public const int AuthError = 2131427407;
			
			// aapt resource value: 0x7f0b0050
			public const int AuthPageLoadingError = 2131427408;
			
			// aapt resource value: 0x7f0b0034
			public const int Cancel = 2131427380;
			
			// aapt resource value: 0x7f0b0031
			public const int Catalog = 2131427377;
			
			// aapt resource value: 0x7f0b007a
			public const int CatalogPrompt = 2131427450;
			
			// aapt resource value: 0x7f0b007b
			public const int ChooseCatalog = 2131427451;
			
			// aapt resource value: 0x7f0b0077
			public const int ComposeNewMessage = 2131427447;
			
			// aapt resource value: 0x7f0b0038
			public const int ConnectingToSite = 2131427384;
			
			// aapt resource value: 0x7f0b0035
			public const int Continue = 2131427381;
			
			// aapt resource value: 0x7f0b0062
			public const int CurrentPageCount = 2131427426;
			
			// aapt resource value: 0x7f0b006f
			public const int DeleteMessage = 2131427439;
			
			// aapt resource value: 0x7f0b0069
			public const int DeleteMsgQuestion = 2131427433;
			
			// aapt resource value: 0x7f0b0081
			public const int DeleteSiteQuestion = 2131427457;
			
			// aapt resource value: 0x7f0b0033
			public const int EnterSiteUrl = 2131427379;
			
			// aapt resource value: 0x7f0b0063
			public const int ErrorConnectingToForum = 2131427427;
			
			// aapt resource value: 0x7f0b006b
			public const int ErrorDeletingMsg = 2131427435;
			
			// aapt resource value: 0x7f0b006c
			public const int ErrorDeletingMsgTryAgain = 2131427436;
			
			// aapt resource value: 0x7f0b0084
			public const int ErrorLoadingCatalog = 2131427460;
			
			// aapt resource value: 0x7f0b0051
			public const int ErrorLoadingForumsList = 2131427409;
			
			// aapt resource value: 0x7f0b007c
			public const int ErrorLoadingRssFeedFromWeb = 2131427452;
			
			// aapt resource value: 0x7f0b0072
			public const int ErrorSendingMsg = 2131427442;
			
			// aapt resource value: 0x7f0b0073
			public const int ErrorSendingMsgTryAgain = 2131427443;
			
			// aapt resource value: 0x7f0b0030
			public const int Favs = 2131427376;
			
			// aapt resource value: 0x7f0b0037
			public const int FeedAlreadyExists = 2131427383;
			
			// aapt resource value: 0x7f0b0039
			public const int FeedsNotFound = 2131427385;
			
			// aapt resource value: 0x7f0b005e
			public const int Forum = 2131427422;
			
			// aapt resource value: 0x7f0b003f
			public const int ForumSettings = 2131427391;
			
			// aapt resource value: 0x7f0b006d
			public const int From = 2131427437;
			
			// aapt resource value: 0x7f0b004d
			public const int GetPrivateMessages = 2131427405;
			
			// aapt resource value: 0x7f0b002d
			public const int Hello = 2131427373;
			
			// aapt resource value: 0x7f0b003c
			public const int HttpRequestFailed = 2131427388;
			
			// aapt resource value: 0x7f0b003d
			public const int HttpRequestTimeout = 2131427389;
			
			// aapt resource value: 0x7f0b0036
			public const int InvalidUrl = 2131427382;
			
			// aapt resource value: 0x7f0b0061
			public const int LastReplyAuthor = 2131427425;
			
			// aapt resource value: 0x7f0b0060
			public const int LastReplyDate = 2131427424;
			
			// aapt resource value: 0x7f0b008b
			public const int Later = 2131427467;
			
			// aapt resource value: 0x7f0b004e
			public const int LoadRssFeeds = 2131427406;
			
			// aapt resource value: 0x7f0b005d
			public const int Loading = 2131427421;
			
			// aapt resource value: 0x7f0b0080
			public const int ManageSitesList = 2131427456;
			
			// aapt resource value: 0x7f0b0054
			public const int MarkAllRead = 2131427412;
			
			// aapt resource value: 0x7f0b0067
			public const int MarkAsReadTitle = 2131427431;
			
			// aapt resource value: 0x7f0b0068
			public const int MarkAsUnreadTitle = 2131427432;
			
			// aapt resource value: 0x7f0b0057
			public const int MarkedAsRead = 2131427415;
			
			// aapt resource value: 0x7f0b0058
			public const int MarkedAsUnread = 2131427416;
			
			// aapt resource value: 0x7f0b0079
			public const int Message = 2131427449;
			
			// aapt resource value: 0x7f0b0076
			public const int MessageNotSentQuestion = 2131427446;
			
			// aapt resource value: 0x7f0b0086
			public const int Migrating = 2131427462;
			
			// aapt resource value: 0x7f0b0085
			public const int MigratingWarning = 2131427461;
			
			// aapt resource value: 0x7f0b0088
			public const int NewEntriesAndMessages = 2131427464;
			
			// aapt resource value: 0x7f0b0083
			public const int NoFavorites = 2131427459;
			
			// aapt resource value: 0x7f0b003b
			public const int NoNewFeedsFound = 2131427387;
			
			// aapt resource value: 0x7f0b007f
			public const int NoNewStories = 2131427455;
			
			// aapt resource value: 0x7f0b00d8
			public const int No = 2131427544;
			
			// aapt resource value: 0x7f0b008c
			public const int NoThanks = 2131427468;
			
			// aapt resource value: 0x7f0b004c
			public const int NotifyOnNewEntries = 2131427404;
			
			// aapt resource value: 0x7f0b0059
			public const int OpenInBrowser = 2131427417;
			
			// aapt resource value: 0x7f0b0087
			public const int PressToOpenApp = 2131427463;
			
			// aapt resource value: 0x7f0b0064
			public const int PrivateMessages = 2131427428;
			
			// aapt resource value: 0x7f0b008a
			public const int Rate = 2131427466;
			
			// aapt resource value: 0x7f0b008d
			public const int RateMsg = 2131427469;
			
			// aapt resource value: 0x7f0b0071
			public const int ReceivedMessage = 2131427441;
			
			// aapt resource value: 0x7f0b0066
			public const int ReceivedMessages = 2131427430;
			
			// aapt resource value: 0x7f0b005c
			public const int RemoveFromFavorites = 2131427420;
			
			// aapt resource value: 0x7f0b0040
			public const int RemoveFromList = 2131427392;
			
			// aapt resource value: 0x7f0b0056
			public const int RemovedFromFavorites = 2131427414;
			
			// aapt resource value: 0x7f0b005f
			public const int Replies = 2131427423;
			
			// aapt resource value: 0x7f0b0075
			public const int ReplyText = 2131427445;
			
			// aapt resource value: 0x7f0b0082
			public const int Save = 2131427458;
			
			// aapt resource value: 0x7f0b003a
			public const int SearchingForRssFeeds = 2131427386;
			
			// aapt resource value: 0x7f0b0074
			public const int SendingMessage = 2131427444;
			
			// aapt resource value: 0x7f0b0070
			public const int SentMessage = 2131427440;
			
			// aapt resource value: 0x7f0b0065
			public const int SentMessages = 2131427429;
			
			// aapt resource value: 0x7f0b005a
			public const int Share = 2131427418;
			
			// aapt resource value: 0x7f0b0052
			public const int ShowForums = 2131427410;
			
			// aapt resource value: 0x7f0b004b
			public const int SiteDisplayName = 2131427403;
			
			// aapt resource value: 0x7f0b003e
			public const int SiteSettings = 2131427390;
			
			// aapt resource value: 0x7f0b002f
			public const int Sites = 2131427375;
			
			// aapt resource value: 0x7f0b0078
			public const int Subject = 2131427448;
			
			// aapt resource value: 0x7f0b006e
			public const int To = 2131427438;
			
			// aapt resource value: 0x7f0b0053
			public const int Update = 2131427411;
			
			// aapt resource value: 0x7f0b0089
			public const int UpdateAvaliable = 2131427465;
			
			// aapt resource value: 0x7f0b006a
			public const int Yes = 2131427434;
			
			// aapt resource value: 0x7f0b0001
			public const int abc_action_bar_home_description = 2131427329;
			
			// aapt resource value: 0x7f0b0002
			public const int abc_action_bar_up_description = 2131427330;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_action_menu_overflow_description = 2131427331;
			
			// aapt resource value: 0x7f0b0000
			public const int abc_action_mode_done = 2131427328;
			
			// aapt resource value: 0x7f0b000a
			public const int abc_activity_chooser_view_see_all = 2131427338;
			
			// aapt resource value: 0x7f0b0009
			public const int abc_activitychooserview_choose_application = 2131427337;
			
			// aapt resource value: 0x7f0b0006
			public const int abc_searchview_description_clear = 2131427334;
			
			// aapt resource value: 0x7f0b0005
			public const int abc_searchview_description_query = 2131427333;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_searchview_description_search = 2131427332;
			
			// aapt resource value: 0x7f0b0007
			public const int abc_searchview_description_submit = 2131427335;
			
			// aapt resource value: 0x7f0b0008
			public const int abc_searchview_description_voice = 2131427336;
			
			// aapt resource value: 0x7f0b000c
			public const int abc_shareactionprovider_share_with = 2131427340;
			
			// aapt resource value: 0x7f0b000b
			public const int abc_shareactionprovider_share_with_application = 2131427339;
			
			// aapt resource value: 0x7f0b009a
			public const int all_entries_will_be_shown = 2131427482;
			
			// aapt resource value: 0x7f0b000e
			public const int auth_client_needs_enabling_title = 2131427342;
			
			// aapt resource value: 0x7f0b000f
			public const int auth_client_needs_installation_title = 2131427343;
			
			// aapt resource value: 0x7f0b0010
			public const int auth_client_needs_update_title = 2131427344;
			
			// aapt resource value: 0x7f0b0011
			public const int auth_client_play_services_err_notification_msg = 2131427345;
			
			// aapt resource value: 0x7f0b0012
			public const int auth_client_requested_by_msg = 2131427346;
			
			// aapt resource value: 0x7f0b000d
			public const int auth_client_using_bad_version_title = 2131427341;
			
			// aapt resource value: 0x7f0b0095
			public const int bg_refresh = 2131427477;
			
			// aapt resource value: 0x7f0b001e
			public const int common_google_play_services_enable_button = 2131427358;
			
			// aapt resource value: 0x7f0b001d
			public const int common_google_play_services_enable_text = 2131427357;
			
			// aapt resource value: 0x7f0b001c
			public const int common_google_play_services_enable_title = 2131427356;
			
			// aapt resource value: 0x7f0b0017
			public const int common_google_play_services_error_notification_requested_by_msg = 2131427351;
			
			// aapt resource value: 0x7f0b001b
			public const int common_google_play_services_install_button = 2131427355;
			
			// aapt resource value: 0x7f0b0019
			public const int common_google_play_services_install_text_phone = 2131427353;
			
			// aapt resource value: 0x7f0b001a
			public const int common_google_play_services_install_text_tablet = 2131427354;
			
			// aapt resource value: 0x7f0b0018
			public const int common_google_play_services_install_title = 2131427352;
			
			// aapt resource value: 0x7f0b0024
			public const int common_google_play_services_invalid_account_text = 2131427364;
			
			// aapt resource value: 0x7f0b0023
			public const int common_google_play_services_invalid_account_title = 2131427363;
			
			// aapt resource value: 0x7f0b0016
			public const int common_google_play_services_needs_enabling_title = 2131427350;
			
			// aapt resource value: 0x7f0b0022
			public const int common_google_play_services_network_error_text = 2131427362;
			
			// aapt resource value: 0x7f0b0021
			public const int common_google_play_services_network_error_title = 2131427361;
			
			// aapt resource value: 0x7f0b0014
			public const int common_google_play_services_notification_needs_installation_title = 2131427348;
			
			// aapt resource value: 0x7f0b0015
			public const int common_google_play_services_notification_needs_update_title = 2131427349;
			
			// aapt resource value: 0x7f0b0013
			public const int common_google_play_services_notification_ticker = 2131427347;
			
			// aapt resource value: 0x7f0b0025
			public const int common_google_play_services_unknown_issue = 2131427365;
			
			// aapt resource value: 0x7f0b0028
			public const int common_google_play_services_unsupported_date_text = 2131427368;
			
			// aapt resource value: 0x7f0b0027
			public const int common_google_play_services_unsupported_text = 2131427367;
			
			// aapt resource value: 0x7f0b0026
			public const int common_google_play_services_unsupported_title = 2131427366;
			
			// aapt resource value: 0x7f0b0029
			public const int common_google_play_services_update_button = 2131427369;
			
			// aapt resource value: 0x7f0b0020
			public const int common_google_play_services_update_text = 2131427360;
			
			// aapt resource value: 0x7f0b001f
			public const int common_google_play_services_update_title = 2131427359;
			
			// aapt resource value: 0x7f0b002a
			public const int common_signin_button_text = 2131427370;
			
			// aapt resource value: 0x7f0b002b
			public const int common_signin_button_text_long = 2131427371;
			
			// aapt resource value: 0x7f0b0099
			public const int download_images = 2131427481;
			
			// aapt resource value: 0x7f0b0097
			public const int keep_entries_count_title = 2131427479;
			
			// aapt resource value: 0x7f0b0041
			public const int module_blog = 2131427393;
			
			// aapt resource value: 0x7f0b0043
			public const int module_board = 2131427395;
			
			// aapt resource value: 0x7f0b0044
			public const int module_dir = 2131427396;
			
			// aapt resource value: 0x7f0b0045
			public const int module_forum = 2131427397;
			
			// aapt resource value: 0x7f0b0046
			public const int module_load = 2131427398;
			
			// aapt resource value: 0x7f0b0047
			public const int module_news = 2131427399;
			
			// aapt resource value: 0x7f0b0042
			public const int module_photo = 2131427394;
			
			// aapt resource value: 0x7f0b0048
			public const int module_privatemessages = 2131427400;
			
			// aapt resource value: 0x7f0b0049
			public const int module_publ = 2131427401;
			
			// aapt resource value: 0x7f0b004a
			public const int module_stuff = 2131427402;
			
			// aapt resource value: 0x7f0b009b
			public const int new_entries_will_be_shown = 2131427483;
			
			// aapt resource value: 0x7f0b0091
			public const int pref_header_data_sync = 2131427473;
			
			// aapt resource value: 0x7f0b0090
			public const int pref_header_general = 2131427472;
			
			// aapt resource value: 0x7f0b0093
			public const int pref_header_notifications = 2131427475;
			
			// aapt resource value: 0x7f0b0092
			public const int pref_title_system_sync_settings = 2131427474;
			
			// aapt resource value: 0x7f0b0096
			public const int refresh_rate = 2131427478;
			
			// aapt resource value: 0x7f0b0098
			public const int show_new_items = 2131427480;
			
			// aapt resource value: 0x7f0b0094
			public const int show_notifications = 2131427476;
			
			// aapt resource value: 0x7f0b009c
			public const int show_notifs = 2131427484;
			
			// aapt resource value: 0x7f0b008e
			public const int story_text_size = 2131427470;
			
			// aapt resource value: 0x7f0b008f
			public const int title_activity_settings = 2131427471;
			
			// aapt resource value: 0x7f0b002c
			public const int wallet_buy_button_place_holder = 2131427372;
			
			// aapt resource value: 0x7f0b009d
			public const int ActivityTitle_GroupedNewsView = 2131427485;
			
			// aapt resource value: 0x7f0b009e
			public const int CatalogListTabTitle = 2131427486;
			
			// aapt resource value: 0x7f0b009f
			public const int DiscardReplyQuestion = 2131427487;
			
			// aapt resource value: 0x7f0b00a0
			public const int EntryAddedToFavorites = 2131427488;
			
			// aapt resource value: 0x7f0b00a1
			public const int EntryAddedToFavoritesMsg = 2131427489;
			
			// aapt resource value: 0x7f0b00a2
			public const int EntryMarkedAsRead = 2131427490;
			
			// aapt resource value: 0x7f0b00a3
			public const int EntryMarkedAsUnread = 2131427491;
			
			// aapt resource value: 0x7f0b00a4
			public const int EntryRemovedFromFavorites = 2131427492;
			
			// aapt resource value: 0x7f0b00a5
			public const int EntryRemovedFromFavoritesMsg = 2131427493;
			
			// aapt resource value: 0x7f0b00a6
			public const int FavoriteSitesListTabTitle = 2131427494;
			
			// aapt resource value: 0x7f0b00a7
			public const int FavoritesList_EmptyList = 2131427495;
			
			// aapt resource value: 0x7f0b00a8
			public const int ForumBarAdapter_ListDataIsNull = 2131427496;
			
			// aapt resource value: 0x7f0b00a9
			public const int ForumTopicPostsList_CurrentPage = 2131427497;
			
			// aapt resource value: 0x7f0b00aa
			public const int ForumTopicPostsList_ErrorConnectingToForum = 2131427498;
			
			// aapt resource value: 0x7f0b00ab
			public const int List_HasNoItems = 2131427499;
			
			// aapt resource value: 0x7f0b00ac
			public const int ModuleInfo = 2131427500;
			
			// aapt resource value: 0x7f0b00ad
			public const int PrivateMessageDetails_DeleteMsgQuestion = 2131427501;
			
			// aapt resource value: 0x7f0b00ae
			public const int PrivateMessageDetails_ErrorDeletingMsg = 2131427502;
			
			// aapt resource value: 0x7f0b00af
			public const int PrivateMessageDetails_ErrorDeletingMsgTryAgain = 2131427503;
			
			// aapt resource value: 0x7f0b00b0
			public const int PrivateMessageDetails_ErrorSendingMessage = 2131427504;
			
			// aapt resource value: 0x7f0b00b1
			public const int PrivateMessageDetails_ErrorSendingMessageTryAgain = 2131427505;
			
			// aapt resource value: 0x7f0b00b2
			public const int PrivateMessageDetails_MarkAsRead = 2131427506;
			
			// aapt resource value: 0x7f0b00b3
			public const int PrivateMessageDetails_MarkAsUnread = 2131427507;
			
			// aapt resource value: 0x7f0b00b4
			public const int PrivateMessageDetails_SendingMessage = 2131427508;
			
			// aapt resource value: 0x7f0b00b5
			public const int PrivateMessagesTitle = 2131427509;
			
			// aapt resource value: 0x7f0b00b6
			public const int ReceivedMessageTitle = 2131427510;
			
			// aapt resource value: 0x7f0b00b7
			public const int ReceivedMessagesTabTitle = 2131427511;
			
			// aapt resource value: 0x7f0b00b8
			public const int SentMessageTitle = 2131427512;
			
			// aapt resource value: 0x7f0b00b9
			public const int SentMessagesTabTitle = 2131427513;
			
			// aapt resource value: 0x7f0b00ba
			public const int ShareEntryTitle = 2131427514;
			
			// aapt resource value: 0x7f0b00bb
			public const int SitesListTabTitle = 2131427515;
			
			// aapt resource value: 0x7f0b00bc
			public const int ap_Text_Tap_To_View = 2131427516;
			
			// aapt resource value: 0x7f0b00bd
			public const int apiAuthView_toast_authError = 2131427517;
			
			// aapt resource value: 0x7f0b00be
			public const int apiAuthView_toast_pageLoadError = 2131427518;
			
			// aapt resource value: 0x7f0b00bf
			public const int cancel = 2131427519;
			
			// aapt resource value: 0x7f0b00c0
			public const int choose_catalog_language = 2131427520;
			
			// aapt resource value: 0x7f0b00c1
			public const int composeMessageView_Title = 2131427521;
			
			// aapt resource value: 0x7f0b00c2
			public const int composeMessageView_confirmCloseView = 2131427522;
			
			// aapt resource value: 0x7f0b00c3
			public const int confirmationStartMarketToDownloadNewVersion = 2131427523;
			
			// aapt resource value: 0x7f0b00c4
			public const int connecting_to_site = 2131427524;
			
			// aapt resource value: 0x7f0b00c5
			public const int empty_rss_list = 2131427525;
			
			// aapt resource value: 0x7f0b00c6
			public const int emptylist_catalog = 2131427526;
			
			// aapt resource value: 0x7f0b00c7
			public const int feeds_not_found = 2131427527;
			
			// aapt resource value: 0x7f0b00c8
			public const int field_delete_question = 2131427528;
			
			// aapt resource value: 0x7f0b00c9
			public const int from = 2131427529;
			
			// aapt resource value: 0x7f0b00ca
			public const int fromUser_part = 2131427530;
			
			// aapt resource value: 0x7f0b00cb
			public const int getting_rss_feeds = 2131427531;
			
			// aapt resource value: 0x7f0b00cc
			public const int hint_catalog = 2131427532;
			
			// aapt resource value: 0x7f0b00cd
			public const int http_request_fail = 2131427533;
			
			// aapt resource value: 0x7f0b00ce
			public const int http_request_timeout = 2131427534;
			
			// aapt resource value: 0x7f0b00cf
			public const int invalid_url = 2131427535;
			
			// aapt resource value: 0x7f0b00d0
			public const int msgError = 2131427536;
			
			// aapt resource value: 0x7f0b00d1
			public const int msgErrorTryAgain = 2131427537;
			
			// aapt resource value: 0x7f0b00d2
			public const int msgSending = 2131427538;
			
			// aapt resource value: 0x7f0b00d3
			public const int no_new_feeds_found = 2131427539;
			
			// aapt resource value: 0x7f0b00d4
			public const int oldDatabaseFoundAskForMigratingDataOnNonWifiConnection = 2131427540;
			
			// aapt resource value: 0x7f0b00d5
			public const int question_delete = 2131427541;
			
			// aapt resource value: 0x7f0b00d6
			public const int to = 2131427542;
			
			// aapt resource value: 0x7f0b00d7
			public const int toast_WebExceptionOccured = 2131427543;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f0c0093
			public const int ActionWithLogo = 2131493011;
			
			// aapt resource value: 0x7f0c00a1
			public const int AppBaseTheme = 2131493025;
			
			// aapt resource value: 0x7f0c0099
			public const int ButtonAppBaseTheme = 2131493017;
			
			// aapt resource value: 0x7f0c0097
			public const int CheckBoxAppBaseTheme = 2131493015;
			
			// aapt resource value: 0x7f0c0096
			public const int EditTextAppBaseTheme = 2131493014;
			
			// aapt resource value: 0x7f0c009a
			public const int ImageButtonAppBaseTheme = 2131493018;
			
			// aapt resource value: 0x7f0c009e
			public const int ListViewAppBaseTheme = 2131493022;
			
			// aapt resource value: 0x7f0c009f
			public const int ListViewAppBaseTheme_White = 2131493023;
			
			// aapt resource value: 0x7f0c0091
			public const int MainTheme = 2131493009;
			
			// aapt resource value: 0x7f0c0092
			public const int PageWithBackButtonTheme = 2131493010;
			
			// aapt resource value: 0x7f0c009d
			public const int ProgressBarAppBaseTheme = 2131493021;
			
			// aapt resource value: 0x7f0c0098
			public const int RadioButtonAppBaseTheme = 2131493016;
			
			// aapt resource value: 0x7f0c0090
			public const int SitesListTheme = 2131493008;
			
			// aapt resource value: 0x7f0c009b
			public const int SpinnerAppBaseTheme = 2131493019;
			
			// aapt resource value: 0x7f0c009c
			public const int SpinnerDropDownItemAppBaseTheme = 2131493020;
			
			// aapt resource value: 0x7f0c00a0
			public const int SpinnerItemAppBaseTheme = 2131493024;
			
			// aapt resource value: 0x7f0c0094
			public const int TabsTheme = 2131493012;
			
			// aapt resource value: 0x7f0c0063
			public const int TextAppearance_AppCompat_Base_CompactMenu_Dialog = 2131492963;
			
			// aapt resource value: 0x7f0c006d
			public const int TextAppearance_AppCompat_Base_SearchResult = 2131492973;
			
			// aapt resource value: 0x7f0c006f
			public const int TextAppearance_AppCompat_Base_SearchResult_Subtitle = 2131492975;
			
			// aapt resource value: 0x7f0c006e
			public const int TextAppearance_AppCompat_Base_SearchResult_Title = 2131492974;
			
			// aapt resource value: 0x7f0c0069
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Large = 2131492969;
			
			// aapt resource value: 0x7f0c006a
			public const int TextAppearance_AppCompat_Base_Widget_PopupMenu_Small = 2131492970;
			
			// aapt resource value: 0x7f0c0070
			public const int TextAppearance_AppCompat_Light_Base_SearchResult = 2131492976;
			
			// aapt resource value: 0x7f0c0072
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Subtitle = 2131492978;
			
			// aapt resource value: 0x7f0c0071
			public const int TextAppearance_AppCompat_Light_Base_SearchResult_Title = 2131492977;
			
			// aapt resource value: 0x7f0c006b
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Large = 2131492971;
			
			// aapt resource value: 0x7f0c006c
			public const int TextAppearance_AppCompat_Light_Base_Widget_PopupMenu_Small = 2131492972;
			
			// aapt resource value: 0x7f0c0035
			public const int TextAppearance_AppCompat_Light_SearchResult_Subtitle = 2131492917;
			
			// aapt resource value: 0x7f0c0034
			public const int TextAppearance_AppCompat_Light_SearchResult_Title = 2131492916;
			
			// aapt resource value: 0x7f0c0030
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Large = 2131492912;
			
			// aapt resource value: 0x7f0c0031
			public const int TextAppearance_AppCompat_Light_Widget_PopupMenu_Small = 2131492913;
			
			// aapt resource value: 0x7f0c0033
			public const int TextAppearance_AppCompat_SearchResult_Subtitle = 2131492915;
			
			// aapt resource value: 0x7f0c0032
			public const int TextAppearance_AppCompat_SearchResult_Title = 2131492914;
			
			// aapt resource value: 0x7f0c001a
			public const int TextAppearance_AppCompat_Widget_ActionBar_Menu = 2131492890;
			
			// aapt resource value: 0x7f0c0006
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle = 2131492870;
			
			// aapt resource value: 0x7f0c0008
			public const int TextAppearance_AppCompat_Widget_ActionBar_Subtitle_Inverse = 2131492872;
			
			// aapt resource value: 0x7f0c0005
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title = 2131492869;
			
			// aapt resource value: 0x7f0c0007
			public const int TextAppearance_AppCompat_Widget_ActionBar_Title_Inverse = 2131492871;
			
			// aapt resource value: 0x7f0c001e
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle = 2131492894;
			
			// aapt resource value: 0x7f0c0020
			public const int TextAppearance_AppCompat_Widget_ActionMode_Subtitle_Inverse = 2131492896;
			
			// aapt resource value: 0x7f0c001d
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title = 2131492893;
			
			// aapt resource value: 0x7f0c001f
			public const int TextAppearance_AppCompat_Widget_ActionMode_Title_Inverse = 2131492895;
			
			// aapt resource value: 0x7f0c0054
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Menu = 2131492948;
			
			// aapt resource value: 0x7f0c0056
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle = 2131492950;
			
			// aapt resource value: 0x7f0c0058
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Subtitle_Inverse = 2131492952;
			
			// aapt resource value: 0x7f0c0055
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title = 2131492949;
			
			// aapt resource value: 0x7f0c0057
			public const int TextAppearance_AppCompat_Widget_Base_ActionBar_Title_Inverse = 2131492951;
			
			// aapt resource value: 0x7f0c0051
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle = 2131492945;
			
			// aapt resource value: 0x7f0c0053
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Subtitle_Inverse = 2131492947;
			
			// aapt resource value: 0x7f0c0050
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title = 2131492944;
			
			// aapt resource value: 0x7f0c0052
			public const int TextAppearance_AppCompat_Widget_Base_ActionMode_Title_Inverse = 2131492946;
			
			// aapt resource value: 0x7f0c0061
			public const int TextAppearance_AppCompat_Widget_Base_DropDownItem = 2131492961;
			
			// aapt resource value: 0x7f0c0021
			public const int TextAppearance_AppCompat_Widget_DropDownItem = 2131492897;
			
			// aapt resource value: 0x7f0c002e
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Large = 2131492910;
			
			// aapt resource value: 0x7f0c002f
			public const int TextAppearance_AppCompat_Widget_PopupMenu_Small = 2131492911;
			
			// aapt resource value: 0x7f0c0062
			public const int TextAppearance_Widget_AppCompat_Base_ExpandedMenu_Item = 2131492962;
			
			// aapt resource value: 0x7f0c0028
			public const int TextAppearance_Widget_AppCompat_ExpandedMenu_Item = 2131492904;
			
			// aapt resource value: 0x7f0c0077
			public const int Theme_AppCompat = 2131492983;
			
			// aapt resource value: 0x7f0c0083
			public const int Theme_AppCompat_Base_CompactMenu = 2131492995;
			
			// aapt resource value: 0x7f0c0084
			public const int Theme_AppCompat_Base_CompactMenu_Dialog = 2131492996;
			
			// aapt resource value: 0x7f0c007c
			public const int Theme_AppCompat_CompactMenu = 2131492988;
			
			// aapt resource value: 0x7f0c007d
			public const int Theme_AppCompat_CompactMenu_Dialog = 2131492989;
			
			// aapt resource value: 0x7f0c007a
			public const int Theme_AppCompat_DialogWhenLarge = 2131492986;
			
			// aapt resource value: 0x7f0c0078
			public const int Theme_AppCompat_Light = 2131492984;
			
			// aapt resource value: 0x7f0c0079
			public const int Theme_AppCompat_Light_DarkActionBar = 2131492985;
			
			// aapt resource value: 0x7f0c007b
			public const int Theme_AppCompat_Light_DialogWhenLarge = 2131492987;
			
			// aapt resource value: 0x7f0c007e
			public const int Theme_Base = 2131492990;
			
			// aapt resource value: 0x7f0c0080
			public const int Theme_Base_AppCompat = 2131492992;
			
			// aapt resource value: 0x7f0c0087
			public const int Theme_Base_AppCompat_Dialog_FixedSize = 2131492999;
			
			// aapt resource value: 0x7f0c0088
			public const int Theme_Base_AppCompat_Dialog_Light_FixedSize = 2131493000;
			
			// aapt resource value: 0x7f0c0085
			public const int Theme_Base_AppCompat_DialogWhenLarge = 2131492997;
			
			// aapt resource value: 0x7f0c0089
			public const int Theme_Base_AppCompat_DialogWhenLarge_Base = 2131493001;
			
			// aapt resource value: 0x7f0c0081
			public const int Theme_Base_AppCompat_Light = 2131492993;
			
			// aapt resource value: 0x7f0c0082
			public const int Theme_Base_AppCompat_Light_DarkActionBar = 2131492994;
			
			// aapt resource value: 0x7f0c0086
			public const int Theme_Base_AppCompat_Light_DialogWhenLarge = 2131492998;
			
			// aapt resource value: 0x7f0c008a
			public const int Theme_Base_AppCompat_Light_DialogWhenLarge_Base = 2131493002;
			
			// aapt resource value: 0x7f0c007f
			public const int Theme_Base_Light = 2131492991;
			
			// aapt resource value: 0x7f0c008b
			public const int Theme_IAPTheme = 2131493003;
			
			// aapt resource value: 0x7f0c0095
			public const int Theme_Splash = 2131493013;
			
			// aapt resource value: 0x7f0c008e
			public const int WalletFragmentDefaultButtonTextAppearance = 2131493006;
			
			// aapt resource value: 0x7f0c008d
			public const int WalletFragmentDefaultDetailsHeaderTextAppearance = 2131493005;
			
			// aapt resource value: 0x7f0c008c
			public const int WalletFragmentDefaultDetailsTextAppearance = 2131493004;
			
			// aapt resource value: 0x7f0c008f
			public const int WalletFragmentDefaultStyle = 2131493007;
			
			// aapt resource value: 0x7f0c0000
			public const int Widget_AppCompat_ActionBar = 2131492864;
			
			// aapt resource value: 0x7f0c0002
			public const int Widget_AppCompat_ActionBar_Solid = 2131492866;
			
			// aapt resource value: 0x7f0c0011
			public const int Widget_AppCompat_ActionBar_TabBar = 2131492881;
			
			// aapt resource value: 0x7f0c0017
			public const int Widget_AppCompat_ActionBar_TabText = 2131492887;
			
			// aapt resource value: 0x7f0c0014
			public const int Widget_AppCompat_ActionBar_TabView = 2131492884;
			
			// aapt resource value: 0x7f0c000b
			public const int Widget_AppCompat_ActionButton = 2131492875;
			
			// aapt resource value: 0x7f0c000d
			public const int Widget_AppCompat_ActionButton_CloseMode = 2131492877;
			
			// aapt resource value: 0x7f0c000f
			public const int Widget_AppCompat_ActionButton_Overflow = 2131492879;
			
			// aapt resource value: 0x7f0c001b
			public const int Widget_AppCompat_ActionMode = 2131492891;
			
			// aapt resource value: 0x7f0c0038
			public const int Widget_AppCompat_ActivityChooserView = 2131492920;
			
			// aapt resource value: 0x7f0c0036
			public const int Widget_AppCompat_AutoCompleteTextView = 2131492918;
			
			// aapt resource value: 0x7f0c003a
			public const int Widget_AppCompat_Base_ActionBar = 2131492922;
			
			// aapt resource value: 0x7f0c003c
			public const int Widget_AppCompat_Base_ActionBar_Solid = 2131492924;
			
			// aapt resource value: 0x7f0c0045
			public const int Widget_AppCompat_Base_ActionBar_TabBar = 2131492933;
			
			// aapt resource value: 0x7f0c004b
			public const int Widget_AppCompat_Base_ActionBar_TabText = 2131492939;
			
			// aapt resource value: 0x7f0c0048
			public const int Widget_AppCompat_Base_ActionBar_TabView = 2131492936;
			
			// aapt resource value: 0x7f0c003f
			public const int Widget_AppCompat_Base_ActionButton = 2131492927;
			
			// aapt resource value: 0x7f0c0041
			public const int Widget_AppCompat_Base_ActionButton_CloseMode = 2131492929;
			
			// aapt resource value: 0x7f0c0043
			public const int Widget_AppCompat_Base_ActionButton_Overflow = 2131492931;
			
			// aapt resource value: 0x7f0c004e
			public const int Widget_AppCompat_Base_ActionMode = 2131492942;
			
			// aapt resource value: 0x7f0c0075
			public const int Widget_AppCompat_Base_ActivityChooserView = 2131492981;
			
			// aapt resource value: 0x7f0c0073
			public const int Widget_AppCompat_Base_AutoCompleteTextView = 2131492979;
			
			// aapt resource value: 0x7f0c005d
			public const int Widget_AppCompat_Base_DropDownItem_Spinner = 2131492957;
			
			// aapt resource value: 0x7f0c0065
			public const int Widget_AppCompat_Base_ListPopupWindow = 2131492965;
			
			// aapt resource value: 0x7f0c005f
			public const int Widget_AppCompat_Base_ListView_DropDown = 2131492959;
			
			// aapt resource value: 0x7f0c0064
			public const int Widget_AppCompat_Base_ListView_Menu = 2131492964;
			
			// aapt resource value: 0x7f0c0067
			public const int Widget_AppCompat_Base_PopupMenu = 2131492967;
			
			// aapt resource value: 0x7f0c005a
			public const int Widget_AppCompat_Base_ProgressBar = 2131492954;
			
			// aapt resource value: 0x7f0c0059
			public const int Widget_AppCompat_Base_ProgressBar_Horizontal = 2131492953;
			
			// aapt resource value: 0x7f0c005b
			public const int Widget_AppCompat_Base_Spinner = 2131492955;
			
			// aapt resource value: 0x7f0c0024
			public const int Widget_AppCompat_DropDownItem_Spinner = 2131492900;
			
			// aapt resource value: 0x7f0c0001
			public const int Widget_AppCompat_Light_ActionBar = 2131492865;
			
			// aapt resource value: 0x7f0c0003
			public const int Widget_AppCompat_Light_ActionBar_Solid = 2131492867;
			
			// aapt resource value: 0x7f0c0004
			public const int Widget_AppCompat_Light_ActionBar_Solid_Inverse = 2131492868;
			
			// aapt resource value: 0x7f0c0012
			public const int Widget_AppCompat_Light_ActionBar_TabBar = 2131492882;
			
			// aapt resource value: 0x7f0c0013
			public const int Widget_AppCompat_Light_ActionBar_TabBar_Inverse = 2131492883;
			
			// aapt resource value: 0x7f0c0018
			public const int Widget_AppCompat_Light_ActionBar_TabText = 2131492888;
			
			// aapt resource value: 0x7f0c0019
			public const int Widget_AppCompat_Light_ActionBar_TabText_Inverse = 2131492889;
			
			// aapt resource value: 0x7f0c0015
			public const int Widget_AppCompat_Light_ActionBar_TabView = 2131492885;
			
			// aapt resource value: 0x7f0c0016
			public const int Widget_AppCompat_Light_ActionBar_TabView_Inverse = 2131492886;
			
			// aapt resource value: 0x7f0c000c
			public const int Widget_AppCompat_Light_ActionButton = 2131492876;
			
			// aapt resource value: 0x7f0c000e
			public const int Widget_AppCompat_Light_ActionButton_CloseMode = 2131492878;
			
			// aapt resource value: 0x7f0c0010
			public const int Widget_AppCompat_Light_ActionButton_Overflow = 2131492880;
			
			// aapt resource value: 0x7f0c001c
			public const int Widget_AppCompat_Light_ActionMode_Inverse = 2131492892;
			
			// aapt resource value: 0x7f0c0039
			public const int Widget_AppCompat_Light_ActivityChooserView = 2131492921;
			
			// aapt resource value: 0x7f0c0037
			public const int Widget_AppCompat_Light_AutoCompleteTextView = 2131492919;
			
			// aapt resource value: 0x7f0c003b
			public const int Widget_AppCompat_Light_Base_ActionBar = 2131492923;
			
			// aapt resource value: 0x7f0c003d
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid = 2131492925;
			
			// aapt resource value: 0x7f0c003e
			public const int Widget_AppCompat_Light_Base_ActionBar_Solid_Inverse = 2131492926;
			
			// aapt resource value: 0x7f0c0046
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar = 2131492934;
			
			// aapt resource value: 0x7f0c0047
			public const int Widget_AppCompat_Light_Base_ActionBar_TabBar_Inverse = 2131492935;
			
			// aapt resource value: 0x7f0c004c
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText = 2131492940;
			
			// aapt resource value: 0x7f0c004d
			public const int Widget_AppCompat_Light_Base_ActionBar_TabText_Inverse = 2131492941;
			
			// aapt resource value: 0x7f0c0049
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView = 2131492937;
			
			// aapt resource value: 0x7f0c004a
			public const int Widget_AppCompat_Light_Base_ActionBar_TabView_Inverse = 2131492938;
			
			// aapt resource value: 0x7f0c0040
			public const int Widget_AppCompat_Light_Base_ActionButton = 2131492928;
			
			// aapt resource value: 0x7f0c0042
			public const int Widget_AppCompat_Light_Base_ActionButton_CloseMode = 2131492930;
			
			// aapt resource value: 0x7f0c0044
			public const int Widget_AppCompat_Light_Base_ActionButton_Overflow = 2131492932;
			
			// aapt resource value: 0x7f0c004f
			public const int Widget_AppCompat_Light_Base_ActionMode_Inverse = 2131492943;
			
			// aapt resource value: 0x7f0c0076
			public const int Widget_AppCompat_Light_Base_ActivityChooserView = 2131492982;
			
			// aapt resource value: 0x7f0c0074
			public const int Widget_AppCompat_Light_Base_AutoCompleteTextView = 2131492980;
			
			// aapt resource value: 0x7f0c005e
			public const int Widget_AppCompat_Light_Base_DropDownItem_Spinner = 2131492958;
			
			// aapt resource value: 0x7f0c0066
			public const int Widget_AppCompat_Light_Base_ListPopupWindow = 2131492966;
			
			// aapt resource value: 0x7f0c0060
			public const int Widget_AppCompat_Light_Base_ListView_DropDown = 2131492960;
			
			// aapt resource value: 0x7f0c0068
			public const int Widget_AppCompat_Light_Base_PopupMenu = 2131492968;
			
			// aapt resource value: 0x7f0c005c
			public const int Widget_AppCompat_Light_Base_Spinner = 2131492956;
			
			// aapt resource value: 0x7f0c0025
			public const int Widget_AppCompat_Light_DropDownItem_Spinner = 2131492901;
			
			// aapt resource value: 0x7f0c002a
			public const int Widget_AppCompat_Light_ListPopupWindow = 2131492906;
			
			// aapt resource value: 0x7f0c0027
			public const int Widget_AppCompat_Light_ListView_DropDown = 2131492903;
			
			// aapt resource value: 0x7f0c002c
			public const int Widget_AppCompat_Light_PopupMenu = 2131492908;
			
			// aapt resource value: 0x7f0c0023
			public const int Widget_AppCompat_Light_Spinner_DropDown_ActionBar = 2131492899;
			
			// aapt resource value: 0x7f0c0029
			public const int Widget_AppCompat_ListPopupWindow = 2131492905;
			
			// aapt resource value: 0x7f0c0026
			public const int Widget_AppCompat_ListView_DropDown = 2131492902;
			
			// aapt resource value: 0x7f0c002d
			public const int Widget_AppCompat_ListView_Menu = 2131492909;
			
			// aapt resource value: 0x7f0c002b
			public const int Widget_AppCompat_PopupMenu = 2131492907;
			
			// aapt resource value: 0x7f0c000a
			public const int Widget_AppCompat_ProgressBar = 2131492874;
			
			// aapt resource value: 0x7f0c0009
			public const int Widget_AppCompat_ProgressBar_Horizontal = 2131492873;
			
			// aapt resource value: 0x7f0c0022
			public const int Widget_AppCompat_Spinner_DropDown_ActionBar = 2131492898;
			
			// aapt resource value: 0x7f0c00a2
			public const int _AppBaseTheme = 2131493026;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Xml {
			
			// aapt resource value: 0x7f050000
			public const int analytics = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int data_sync_settings = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int general_settings = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int notifications_settings = 2131034115;
			
			// aapt resource value: 0x7f050004
			public const int AppSettings = 2131034116;
			
			// aapt resource value: 0x7f050005
			public const int ContentAndNotifications = 2131034117;
			
			// aapt resource value: 0x7f050006
			public const int PersonalFormat = 2131034118;
			
			// aapt resource value: 0x7f050007
			public const int global_tracker = 2131034119;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public class Styleable {
			
			public static int[] ActionBar;
			
			// aapt resource value: 10
			public const int ActionBar_background = 10;
			
			// aapt resource value: 12
			public const int ActionBar_backgroundSplit = 12;
			
			// aapt resource value: 11
			public const int ActionBar_backgroundStacked = 11;
			
			// aapt resource value: 13
			public const int ActionBar_customNavigationLayout = 13;
			
			// aapt resource value: 3
			public const int ActionBar_displayOptions = 3;
			
			// aapt resource value: 9
			public const int ActionBar_divider = 9;
			
			// aapt resource value: 1
			public const int ActionBar_height = 1;
			
			// aapt resource value: 14
			public const int ActionBar_homeLayout = 14;
			
			// aapt resource value: 7
			public const int ActionBar_icon = 7;
			
			// aapt resource value: 16
			public const int ActionBar_indeterminateProgressStyle = 16;
			
			// aapt resource value: 18
			public const int ActionBar_itemPadding = 18;
			
			// aapt resource value: 8
			public const int ActionBar_logo = 8;
			
			// aapt resource value: 2
			public const int ActionBar_navigationMode = 2;
			
			// aapt resource value: 17
			public const int ActionBar_progressBarPadding = 17;
			
			// aapt resource value: 15
			public const int ActionBar_progressBarStyle = 15;
			
			// aapt resource value: 4
			public const int ActionBar_subtitle = 4;
			
			// aapt resource value: 6
			public const int ActionBar_subtitleTextStyle = 6;
			
			// aapt resource value: 0
			public const int ActionBar_title = 0;
			
			// aapt resource value: 5
			public const int ActionBar_titleTextStyle = 5;
			
			public static int[] ActionBarLayout;
			
			// aapt resource value: 0
			public const int ActionBarLayout_android_layout_gravity = 0;
			
			public static int[] ActionBarWindow;
			
			// aapt resource value: 0
			public const int ActionBarWindow_windowActionBar = 0;
			
			// aapt resource value: 1
			public const int ActionBarWindow_windowActionBarOverlay = 1;
			
			// aapt resource value: 6
			public const int ActionBarWindow_windowFixedHeightMajor = 6;
			
			// aapt resource value: 4
			public const int ActionBarWindow_windowFixedHeightMinor = 4;
			
			// aapt resource value: 3
			public const int ActionBarWindow_windowFixedWidthMajor = 3;
			
			// aapt resource value: 5
			public const int ActionBarWindow_windowFixedWidthMinor = 5;
			
			// aapt resource value: 2
			public const int ActionBarWindow_windowSplitActionBar = 2;
			
			public static int[] ActionMenuItemView;
			
			// aapt resource value: 0
			public const int ActionMenuItemView_android_minWidth = 0;
			
			public static int[] ActionMenuView;
			
			public static int[] ActionMode;
			
			// aapt resource value: 3
			public const int ActionMode_background = 3;
			
			// aapt resource value: 4
			public const int ActionMode_backgroundSplit = 4;
			
			// aapt resource value: 0
			public const int ActionMode_height = 0;
			
			// aapt resource value: 2
			public const int ActionMode_subtitleTextStyle = 2;
			
			// aapt resource value: 1
			public const int ActionMode_titleTextStyle = 1;
			
			public static int[] ActivityChooserView;
			
			// aapt resource value: 1
			public const int ActivityChooserView_expandActivityOverflowButtonDrawable = 1;
			
			// aapt resource value: 0
			public const int ActivityChooserView_initialActivityCount = 0;
			
			public static int[] AdsAttrs;
			
			// aapt resource value: 0
			public const int AdsAttrs_adSize = 0;
			
			// aapt resource value: 1
			public const int AdsAttrs_adSizes = 1;
			
			// aapt resource value: 2
			public const int AdsAttrs_adUnitId = 2;
			
			public static int[] CompatTextView;
			
			// aapt resource value: 0
			public const int CompatTextView_textAllCaps = 0;
			
			public static int[] LinearLayoutICS;
			
			// aapt resource value: 0
			public const int LinearLayoutICS_divider = 0;
			
			// aapt resource value: 2
			public const int LinearLayoutICS_dividerPadding = 2;
			
			// aapt resource value: 1
			public const int LinearLayoutICS_showDividers = 1;
			
			public static int[] MapAttrs;
			
			// aapt resource value: 1
			public const int MapAttrs_cameraBearing = 1;
			
			// aapt resource value: 2
			public const int MapAttrs_cameraTargetLat = 2;
			
			// aapt resource value: 3
			public const int MapAttrs_cameraTargetLng = 3;
			
			// aapt resource value: 4
			public const int MapAttrs_cameraTilt = 4;
			
			// aapt resource value: 5
			public const int MapAttrs_cameraZoom = 5;
			
			// aapt resource value: 0
			public const int MapAttrs_mapType = 0;
			
			// aapt resource value: 6
			public const int MapAttrs_uiCompass = 6;
			
			// aapt resource value: 7
			public const int MapAttrs_uiRotateGestures = 7;
			
			// aapt resource value: 8
			public const int MapAttrs_uiScrollGestures = 8;
			
			// aapt resource value: 9
			public const int MapAttrs_uiTiltGestures = 9;
			
			// aapt resource value: 10
			public const int MapAttrs_uiZoomControls = 10;
			
			// aapt resource value: 11
			public const int MapAttrs_uiZoomGestures = 11;
			
			// aapt resource value: 12
			public const int MapAttrs_useViewLifecycle = 12;
			
			// aapt resource value: 13
			public const int MapAttrs_zOrderOnTop = 13;
			
			public static int[] MenuGroup;
			
			// aapt resource value: 5
			public const int MenuGroup_android_checkableBehavior = 5;
			
			// aapt resource value: 0
			public const int MenuGroup_android_enabled = 0;
			
			// aapt resource value: 1
			public const int MenuGroup_android_id = 1;
			
			// aapt resource value: 3
			public const int MenuGroup_android_menuCategory = 3;
			
			// aapt resource value: 4
			public const int MenuGroup_android_orderInCategory = 4;
			
			// aapt resource value: 2
			public const int MenuGroup_android_visible = 2;
			
			public static int[] MenuItem;
			
			// aapt resource value: 14
			public const int MenuItem_actionLayout = 14;
			
			// aapt resource value: 16
			public const int MenuItem_actionProviderClass = 16;
			
			// aapt resource value: 15
			public const int MenuItem_actionViewClass = 15;
			
			// aapt resource value: 9
			public const int MenuItem_android_alphabeticShortcut = 9;
			
			// aapt resource value: 11
			public const int MenuItem_android_checkable = 11;
			
			// aapt resource value: 3
			public const int MenuItem_android_checked = 3;
			
			// aapt resource value: 1
			public const int MenuItem_android_enabled = 1;
			
			// aapt resource value: 0
			public const int MenuItem_android_icon = 0;
			
			// aapt resource value: 2
			public const int MenuItem_android_id = 2;
			
			// aapt resource value: 5
			public const int MenuItem_android_menuCategory = 5;
			
			// aapt resource value: 10
			public const int MenuItem_android_numericShortcut = 10;
			
			// aapt resource value: 12
			public const int MenuItem_android_onClick = 12;
			
			// aapt resource value: 6
			public const int MenuItem_android_orderInCategory = 6;
			
			// aapt resource value: 7
			public const int MenuItem_android_title = 7;
			
			// aapt resource value: 8
			public const int MenuItem_android_titleCondensed = 8;
			
			// aapt resource value: 4
			public const int MenuItem_android_visible = 4;
			
			// aapt resource value: 13
			public const int MenuItem_showAsAction = 13;
			
			public static int[] MenuView;
			
			// aapt resource value: 4
			public const int MenuView_android_headerBackground = 4;
			
			// aapt resource value: 2
			public const int MenuView_android_horizontalDivider = 2;
			
			// aapt resource value: 5
			public const int MenuView_android_itemBackground = 5;
			
			// aapt resource value: 6
			public const int MenuView_android_itemIconDisabledAlpha = 6;
			
			// aapt resource value: 1
			public const int MenuView_android_itemTextAppearance = 1;
			
			// aapt resource value: 3
			public const int MenuView_android_verticalDivider = 3;
			
			// aapt resource value: 0
			public const int MenuView_android_windowAnimationStyle = 0;
			
			public static int[] SearchView;
			
			// aapt resource value: 2
			public const int SearchView_android_imeOptions = 2;
			
			// aapt resource value: 1
			public const int SearchView_android_inputType = 1;
			
			// aapt resource value: 0
			public const int SearchView_android_maxWidth = 0;
			
			// aapt resource value: 3
			public const int SearchView_iconifiedByDefault = 3;
			
			// aapt resource value: 4
			public const int SearchView_queryHint = 4;
			
			public static int[] Spinner;
			
			// aapt resource value: 4
			public const int Spinner_android_dropDownHorizontalOffset = 4;
			
			// aapt resource value: 1
			public const int Spinner_android_dropDownSelector = 1;
			
			// aapt resource value: 5
			public const int Spinner_android_dropDownVerticalOffset = 5;
			
			// aapt resource value: 3
			public const int Spinner_android_dropDownWidth = 3;
			
			// aapt resource value: 0
			public const int Spinner_android_gravity = 0;
			
			// aapt resource value: 2
			public const int Spinner_android_popupBackground = 2;
			
			// aapt resource value: 9
			public const int Spinner_disableChildrenWhenDisabled = 9;
			
			// aapt resource value: 8
			public const int Spinner_popupPromptView = 8;
			
			// aapt resource value: 6
			public const int Spinner_prompt = 6;
			
			// aapt resource value: 7
			public const int Spinner_spinnerMode = 7;
			
			public static int[] Theme;
			
			// aapt resource value: 0
			public const int Theme_actionDropDownStyle = 0;
			
			// aapt resource value: 1
			public const int Theme_dropdownListPreferredItemHeight = 1;
			
			// aapt resource value: 5
			public const int Theme_listChoiceBackgroundIndicator = 5;
			
			// aapt resource value: 4
			public const int Theme_panelMenuListTheme = 4;
			
			// aapt resource value: 3
			public const int Theme_panelMenuListWidth = 3;
			
			// aapt resource value: 2
			public const int Theme_popupMenuStyle = 2;
			
			public static int[] View;
			
			// aapt resource value: 0
			public const int View_android_focusable = 0;
			
			// aapt resource value: 2
			public const int View_paddingEnd = 2;
			
			// aapt resource value: 1
			public const int View_paddingStart = 1;
			
			public static int[] WalletFragmentOptions;
			
			// aapt resource value: 1
			public const int WalletFragmentOptions_environment = 1;
			
			// aapt resource value: 3
			public const int WalletFragmentOptions_fragmentMode = 3;
			
			// aapt resource value: 2
			public const int WalletFragmentOptions_fragmentStyle = 2;
			
			// aapt resource value: 0
			public const int WalletFragmentOptions_theme = 0;
			
			public static int[] WalletFragmentStyle;
			
			// aapt resource value: 3
			public const int WalletFragmentStyle_buyButtonAppearance = 3;
			
			// aapt resource value: 0
			public const int WalletFragmentStyle_buyButtonHeight = 0;
			
			// aapt resource value: 2
			public const int WalletFragmentStyle_buyButtonText = 2;
			
			// aapt resource value: 1
			public const int WalletFragmentStyle_buyButtonWidth = 1;
			
			// aapt resource value: 6
			public const int WalletFragmentStyle_maskedWalletDetailsBackground = 6;
			
			// aapt resource value: 8
			public const int WalletFragmentStyle_maskedWalletDetailsButtonBackground = 8;
			
			// aapt resource value: 7
			public const int WalletFragmentStyle_maskedWalletDetailsButtonTextAppearance = 7;
			
			// aapt resource value: 5
			public const int WalletFragmentStyle_maskedWalletDetailsHeaderTextAppearance = 5;
			
			// aapt resource value: 10
			public const int WalletFragmentStyle_maskedWalletDetailsLogoImageType = 10;
			
			// aapt resource value: 9
			public const int WalletFragmentStyle_maskedWalletDetailsLogoTextColor = 9;
			
			// aapt resource value: 4
			public const int WalletFragmentStyle_maskedWalletDetailsTextAppearance = 4;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
				ActionBar = new int[] {
						2130772005,
						2130772006,
						2130772007,
						2130772008,
						2130772009,
						2130772010,
						2130772011,
						2130772012,
						2130772013,
						2130772014,
						2130772015,
						2130772016,
						2130772017,
						2130772018,
						2130772019,
						2130772020,
						2130772021,
						2130772022,
						2130772023};
				ActionBarLayout = new int[] {
						16842931};
				ActionBarWindow = new int[] {
						2130771968,
						2130771969,
						2130771970,
						2130771971,
						2130771972,
						2130771973,
						2130771974};
				ActionMenuItemView = new int[] {
						16843071};
				ActionMode = new int[] {
						2130772006,
						2130772010,
						2130772011,
						2130772015,
						2130772017};
				ActivityChooserView = new int[] {
						2130772074,
						2130772075};
				AdsAttrs = new int[] {
						2130772078,
						2130772079,
						2130772080};
				CompatTextView = new int[] {
						2130772077};
				LinearLayoutICS = new int[] {
						2130772014,
						2130772053,
						2130772054};
				MapAttrs = new int[] {
						2130772081,
						2130772082,
						2130772083,
						2130772084,
						2130772085,
						2130772086,
						2130772087,
						2130772088,
						2130772089,
						2130772090,
						2130772091,
						2130772092,
						2130772093,
						2130772094};
				MenuGroup = new int[] {
						16842766,
						16842960,
						16843156,
						16843230,
						16843231,
						16843232};
				MenuItem = new int[] {
						16842754,
						16842766,
						16842960,
						16843014,
						16843156,
						16843230,
						16843231,
						16843233,
						16843234,
						16843235,
						16843236,
						16843237,
						16843375,
						2130772045,
						2130772046,
						2130772047,
						2130772048};
				MenuView = new int[] {
						16842926,
						16843052,
						16843053,
						16843054,
						16843055,
						16843056,
						16843057};
				SearchView = new int[] {
						16843039,
						16843296,
						16843364,
						2130772058,
						2130772059};
				Spinner = new int[] {
						16842927,
						16843125,
						16843126,
						16843362,
						16843436,
						16843437,
						2130772049,
						2130772050,
						2130772051,
						2130772052};
				Theme = new int[] {
						2130772039,
						2130772040,
						2130772041,
						2130772042,
						2130772043,
						2130772044};
				View = new int[] {
						16842970,
						2130772024,
						2130772025};
				WalletFragmentOptions = new int[] {
						2130772095,
						2130772096,
						2130772097,
						2130772098};
				WalletFragmentStyle = new int[] {
						2130772099,
						2130772100,
						2130772101,
						2130772102,
						2130772103,
						2130772104,
						2130772105,
						2130772106,
						2130772107,
						2130772108,
						2130772109};
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
