/*
 * Lists more image file names as const strings, visible only inside this assembly. All are .png
 * except one .jpg test image. Many files appear under two or three member names, often the same
 * words with different capitals such as RM and Rm, so searching by file name finds every member a
 * new image would affect. Some names and values match ImageConstant, while others name different
 * files for a similar picture.
 */
using FieldSeeker.Constants;
using System.Drawing;

namespace FieldSeeker.Helpers
{
    internal static class Glyps
    {
        public const string ImageSearchGreen = "searchGreen.png";
        public const string ImageCrossInCircleRed = "cross_in_circle_red.png";
        public const string ImageCrossInCircle = "cross_in_circle.png";
        /// <summary>
        /// Transfer, upload and download images come in black and white forms; ImageTransferBk and
        /// ImageTransferWt are a separate pair from ImageTransferBlack.
        /// </summary>
        public const string ImageTransferBlack = "transfer_black.png";
        public const string ImageCheckInCircleBlack = "check_in_circle_black.png";
        public const string ImageSuccess = "success.png";
        public const string Check = "check.png";
        public const string ImageCheckInCircleGreen = "check_in_circle_green.png";
        public const string ImageTransferBk = "transfer_bk.png";
        public const string ImageTransferWt = "transfer_wt.png";
        public const string ImageUploadBlack = "upload_black.png";
        public const string ImageUploadWhite = "upload_white.png";
        public const string ImageDownloadBlack = "download_black.png";
        public const string ImageDownloadWhite = "download_white.png";
        /// <summary>
        /// gps_toggle.png, gps_toggle_on.png and gps_untoggle.png are also held by ImageGpsToggle,
        /// ImageGpsToggleOn and ImageGpsUntoggle further down.
        /// </summary>
        public const string ImageGPSToggle = "gps_toggle.png";
        public const string ImageGPSToggleOn = "gps_toggle_on.png";
        public const string ImageGPSUntoggle = "gps_untoggle.png";
        /// <summary>
        /// Every RM image here except ImageRMUndoWhite is repeated by an Rm-spelled member below,
        /// ImageRMCalculators pairing with ImageRmCalculator; RM_delete_white.png has a third name,
        /// ImageRmDeleteWhiteSmall, with the same file.
        /// </summary>
        public const string ImageRMSearch = "RM_search.png";
        public const string ImageRMMeasure = "RM_measure.png";
        public const string ImageRMRecord = "RM_record.png";
        public const string ImageRMAddNew = "RM_addNew.png";
        public const string ImageRMTools = "RM_tools.png";
        public const string ImageRMLayers = "RM_layers.png";
        public const string ImageRMCalculators = "RM_calculator.png";
        public const string ImageRMDeleteWhite = "RM_delete_white.png";
        public const string ImageRMLocatorWhite = "RM_locator_white.png";
        public const string ImageRMUndoWhite = "RM_undo_white.png";
        public const string ImageAttach = "attach.png";
        public const string ImageDirections = "direction.png";
        public const string ImageDirectionsDisabled = "direction_disabled.png";
        public const string ImageTest = "test.jpg";
        /// <summary>
        /// These priority files differ from LowPriorityImage and its pair at the end, which use
        /// low_priority.png and the like, the same files as ImageConstant.
        /// </summary>
        public const string ImagePriorityLow = "priority_low.png";
        public const string ImagePriorityMedium = "priority_medium.png";
        public const string ImagePriorityHigh = "priority_high.png";
        public const string ImageEditGreen = "editGreen.png";
        public const string ImageHistory = "history.png";
        public const string ImageActivity = "activity.png";
        public const string ImageReposition = "position.png";
        public const string ImageRmDeleteWhite = "RM_delete_white.png";
        public const string ImageRmDeleteWhiteSmall = "RM_delete_white.png";
        public const string ImageLN = "LN.png";
        public const string ImagePL = "pl.png";
        public const string ImageLogout = "logout.png";
        public const string ImageCalculatorGreen = "calculator_green.png";
        public const string ImageIconUndo = "icon_undo.png";
        public const string ImagePlusInCircleBlack = "plus_in_circle_black.png";
        public const string ImagePT = "pt.png";
        public const string ImageAttachment = "attachment.png";
        public const string ImagePta = "pta.png";
        public const string ImageGpsToggleOn = "gps_toggle_on.png";
        public const string ImageGpsUntoggle = "gps_untoggle.png";
        public const string ImageIconInfo = "icon_info.png";
        public const string ImageGpsToggle = "gps_toggle.png";
        public const string ImageRmSearch = "RM_search.png";
        public const string ImageRmMeasure = "RM_measure.png";
        public const string ImageRmRecord = "RM_record.png";
        public const string ImageRmAddNew = "RM_addNew.png";
        public const string ImageRmTools = "RM_tools.png";
        public const string ImageRmLayers = "RM_layers.png";
        public const string ImageRmCalculator = "RM_calculator.png";
        public const string ImageRmLocatorWhite = "RM_locator_white.png";
        /// <summary>
        /// The green setting, undo and service request files and btn_field_scouting.png each
        /// reappear under a second name near the end.
        /// </summary>
        public const string ImageRmSettingCircleGreen = "RM_settingCircleGreen.png";
        public const string ImageBtnFieldScouting = "btn_field_scouting.png";
        public const string ImageRmService = "RM_serviceRequestGreen.png";
        public const string ImageRmUndoGreen = "RM_undo_green.png";
        public const string ImageTreated = "Treated.png";
        public const string ImageDry = "Dry.png";
        public const string ImageInfo = "info.png";
        /// <summary>
        /// Six map picture files, one for each style named in its member.
        /// </summary>
        public const string ImageMapImagery = "mapImagery.png";
        public const string ImageMapLightGreyCanvas = "mapLightGreyCanvas.png";
        public const string ImageMapStreets = "mapStreets.png";
        public const string ImageMapTopographic = "mapTopographic.png";
        public const string ImageMapNationalGeoghraphic = "mapNationalGeographic.png";
        public const string ImageMapImageryWithTransportation = "mapImageryWithTransportation.png";
        public const string ImageRMUndoGreen = "RM_undo_green.png";
        public const string ImageRMSettingCircleGreen = "RM_settingCircleGreen.png";
        public const string ImageFieldScounting = "btn_field_scouting.png";
        public const string ImageSeviceRequestGreen = "RM_serviceRequestGreen.png";
        /// <summary>
        /// Request status files for open, assigned, rectified, closed and rejected, a different set
        /// from ImageConstant's dash images.
        /// </summary>
        public const string ImageRequestOpen = "openrequest.png";
        public const string ImageRequestAssigned = "assignedrequest.png";
        public const string ImageRequestRectified = "rectifyrequest.png";
        public const string ImageRequestClosed = "closedrequest.png";
        public const string ImageRequestRejected = "rejectedrequest.png";
        /// <summary>
        /// PointImage repeats ImagePT's pt.png, and PolygonImage uses nameicon.png, the file
        /// ImageConstant gives to PointIcon and NameIcon.
        /// </summary>
        public const string PointImage = "pt.png";
        public const string PolygonImage = "nameicon.png";
        public const string LineImage = "line.png";
        public const string LowPriorityImage = "low_priority.png";
        public const string MediumPriorityImage = "medium_priority.png";
        public const string HighPriorityImage = "high_priority.png";
    }
}
