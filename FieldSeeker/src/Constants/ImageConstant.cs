/*
 * Holds image file names as public const strings, so views can name a picture by member instead of
 * repeating the literal. Values are bare file names with no folder, all ending in .png. Several
 * members share one file, and many pictures come in light and dark or plain and selected sets kept
 * side by side. Being const, each value is copied into the code that uses it when that code is
 * compiled.
 */
namespace FieldSeeker.Constants
{
    public static class ImageConstant
    {
        public const string PolygonIcon = "polygon.png";
        /// <summary>
        /// line.png is also the value of lineImage further down and of Glyps.LineImage.
        /// </summary>
        public const string LineIcon = "line.png";
        /// <summary>
        /// Shares nameicon.png with NameIcon below, and Glyps.PolygonImage uses the same file, so
        /// replacing that image changes all three.
        /// </summary>
        public const string PointIcon = "nameicon.png";
        public const string DateTimeIcon = "datetimeicon.png";
        public const string TechnicianIcon= "technicianicon.png";
        public const string NameIcon = "nameicon.png";
        public const string EnterPrisePicker = "enterprise_picker.png";
        /// <summary>
        /// The GPS images form four states: on or off, each in a light and a dark form.
        /// </summary>
        public const string GPSImage = "gps.png";
        public const string GPSDarkImage = "gps_dark.png";   
        public const string GPSOffImage = "gps_off.png";
        public const string GPSOffDarkImage = "gps_off_dark.png";
        public const string ExpanderCrossImage = "expander_cross.png";
        public const string ExpanderPlusImage = "expander_plus.png";
        public const string ProductIcon = "product_icon.png";
        public const string QuantityIcon = "quantity_icon.png";
        public const string UnitsIcon = "units.png";
        public const string CommentsImage = "comments.png";
        public const string StartingBalanceImage =  "starting_balance.png";
        public const string EndingBalanceImage = "ending_balance.png";
        public const string QuantityOnHandImage = "quantity_onhand.png";
        public const string SelectDefaultImage = "selectdefault.png";
        public const string DefaultMapImage = "defaultmap.png";
        public const string DropDownReverseImage = "dropdownreverse.png";
        public const string DropDownImage = "dropdown.png";
        /// <summary>
        /// The dash images cover the statuses open, assigned, rectified, closed and rejected, one
        /// file each; Glyps keeps a separate set of request status files.
        /// </summary>
        public const string SelectedOpenImage = "selected_open.png";
        public const string DashOpenImage = "dash_open.png";
        public const string PlusButtonImage = "plus_button.png";
        public const string DashAssignedImage = "dash_assigned.png";
        public const string DashRectifiedImage = "dash_rectified.png";
        public const string DashClosedImage = "dash_closed.png";
        public const string DashRejectedImage = "dash_rejected.png";

        /// <summary>
        /// These three names and values match Glyps.LowPriorityImage, MediumPriorityImage and
        /// HighPriorityImage exactly.
        /// </summary>
        public const string LowPriorityImage = "low_priority.png";
        public const string MediumPriorityImage = "medium_priority.png";
        public const string HighPriorityImage = "high_priority.png";
        public const string HomeMenuImage = "home_menu.png";

        /// <summary>
        /// Five menu entries, Home, Search, Cnl, RA and SR, each come in four forms: plain, dark,
        /// selected and selected dark; RA and SR are spelled Ra and Sr in the selected names.
        /// </summary>
        public const string MenuHomeImage = "menu_home.png";
        public const string MenuHomeDarkImage = "menu_home_dark.png";
        public const string MenuSearchImage = "menu_search.png";
        public const string MenuSearchDarkImage = "menu_search_dark.png";
        public const string MenuCnlImage = "menu_cnl.png";
        public const string MenuCnlDarkImage = "menu_cnl_dark.png";
        public const string MenuRAImage = "menu_ra.png";
        public const string MenuRADarkImage = "menu_ra_dark.png";
        public const string MenuSRImage = "menu_sr.png";
        public const string MenuSRDarkImage = "menu_sr_dark.png";
        public const string MenuHomeSelectedImage = "menu_home_selected.png";
        public const string MenuHomeSelectedDarkImage = "menu_home_selected_dark.png";
        public const string MenuSearchSelectedImage = "menu_search_selected.png";
        public const string MenuSearchSelectedDarkImage = "menu_search_selected_dark.png";
        public const string MenuCnlSelectedImage = "menu_cnl_selected.png";
        public const string MenuCnlSelectedDarkImage = "menu_cnl_selected_dark.png";
        public const string MenuRaSelectedImage = "menu_ra_selected.png";
        public const string MenuRaSelectedDarkImage = "menu_ra_selected_dark.png";
        public const string MenuSrSelectedImage = "menu_sr_selected.png";
        public const string MenuSrSelectedDarkImage = "menu_sr_selected_dark.png";

        /// <summary>
        /// A second set of menu pictures whose file names put the entry before the word menu,
        /// distinct from the menu_ files above.
        /// </summary>
        public const string SearchMenuImage = "search_menu.png";
        public const string CnlMenuImage = "cnl_menu.png";
        public const string RaMenuImage = "ra_menu.png";
        public const string SrMenuImage = "sr_menu.png";

        public const string DropdownIcon = "dropdown_icon.png";
        /// <summary>
        /// Navigate has a tapped image plus light and dark forms; the light form is the bare
        /// navigate.png.
        /// </summary>
        public const string NavigateTapped = "navigate_tap_img.png";
        public const string NavigateLightTapped = "navigate.png";
        public const string NavigateDarkTapped = "navigate_dark.png";

        /// <summary>
        /// pointImage uses point.png, a different file from PointIcon's nameicon.png.
        /// </summary>
        public const string pointImage = "point.png";
        public const string lineImage = "line.png";
        public const string SiteImage = "site_red.png";
        public const string LarvaeRedImage = "larvae_red.png";
        public const string TreatmentImage = "treatment.png";
        public const string SampleImage = "sample_img.png";
        public const string CreateIconImage = "create_icon.png";
        public const string Desending = "desending.png";
        public const string Asending = "asending.png";

        public const string OnlineImage = "onlinedot.png";
        public const string Offlineimage = "offlinedot.png";

    }
}
