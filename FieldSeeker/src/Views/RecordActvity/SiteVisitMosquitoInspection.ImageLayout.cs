/*
 * Builds and removes attachment entries inside ImageLayout on the mosquito inspection page.
 * AddImageToImageLayout appends one horizontal StackLayout per attachment, holding either a
 * file-name label for document and video types or a 150x150 picture built from the byte array,
 * plus a delete ImageButton. The container, the content and the button all carry the same ClassId.
 * BTNDelete_Clicked uses that ClassId as the key to find and remove the entry, drop it from the
 * stream and path collections, record it in DeleteImageList and refresh the count. Errors in
 * either method are sent to App Center Crashes and not rethrown.
 */
namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    #region AddImageFunctionality
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            // The check is a case-sensitive substring search anywhere in ClassID, so "report.PDF"
            // gets a label while "report.pdf" falls through to the image branch.
            if (ClassID.Contains("PDF") ||
                    ClassID.Contains("DOC") || ClassID.Contains("DOCX") ||
                    ClassID.Contains("RTF") || ClassID.Contains("TXT") ||
                    ClassID.Contains("XLS") || ClassID.Contains("XLSX") ||
                    ClassID.Contains("CSV") ||
                    ClassID.Contains("MP4") || ClassID.Contains("AVI") || ClassID.Contains("MOV"))
            {
                // When ImageLayout is null, nothing is added and no error is raised.
                if (ImageLayout != null)
                {
                    #region pdf display
                    // This ClassId is what BTNDelete_Clicked compares against the button's ClassId
                    // to find the entry to remove.
                    var ObjMainStackLayout = new StackLayout() { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(10, 10, 10, 10), ClassId = ClassID };

                    #region label file name
                    // The trailing spaces in Text leave a gap between the file name and the delete
                    // button.
                    var ImageObj = new Label
                    {
                        ClassId = ClassID,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = 12,
                        Text = ClassID + "   ",
                    };
                    #endregion
                    #region Crss Button
                    ImageButton BTNDeleteObj = new ImageButton
                    {
                        ClassId = ClassID,
                        BackgroundColor = Colors.Transparent,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle.png",
                    };
                    //delete button
                    BTNDeleteObj.Clicked += BTNDelete_Clicked;
                    #endregion
                    //add image and delete button into main image layout
                    ObjMainStackLayout.Children.Add(ImageObj);
                    ObjMainStackLayout.Children.Add(BTNDeleteObj);
                    // Entries are appended, so they appear in the order this method is called.
                    ImageLayout.Children.Add(ObjMainStackLayout);

                    #endregion
                    //gallery image seleted event
                    ImageObj.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }
            else
            {
                if (ImageLayout != null)
                {
                    #region Image Display
                    // The 100-unit left margin indents pictures, while file entries use a 10-unit
                    // margin.
                    var ObjMainStackLayout = new StackLayout() { Spacing = 0, Orientation = StackOrientation.Horizontal, Margin = new Thickness(100, 10, 10, 10), ClassId = ClassID };
                    #region Image Display
                    // The lambda creates a new MemoryStream over ImgBytArray each time the source
                    // is loaded, so the array stays referenced for as long as the image exists.
                    var ImageObj = new Image
                    {
                        Source = ImageSource.FromStream(() => new MemoryStream(ImgBytArray)),
                        HeightRequest = 150,
                        WidthRequest = 150,
                        ClassId = ClassID,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Aspect = Aspect.AspectFill,
                    };
                    #endregion
                    ImageButton BTNDeleteObj = new ImageButton
                    {
                        ClassId = ClassID,
                        BackgroundColor = Colors.LightGray,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle_red.png",
                    };
                    //delete button
                    BTNDeleteObj.Clicked += BTNDelete_Clicked;

                    //add image and delete button into main image layout
                    ObjMainStackLayout.Children.Add(ImageObj);
                    ObjMainStackLayout.Children.Add(BTNDeleteObj);
                    ImageLayout.Children.Add(ObjMainStackLayout);
                    #endregion
                    //gallery image seleted event
                    ImageObj.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }



        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    private void BTNDelete_Clicked(object sender, EventArgs e)
    {
        try
        {
            StackLayout stackChildDelete = null;
            // If sender is not an ImageButton, the cast throws and the exception is only logged.
            ImageButton ImBtnStackChild = (ImageButton)sender;
            //get Main View From children list
            foreach (var ImageChild in ImageLayout.Children)
            {
                // Only children whose runtime type name is exactly "StackLayout" are checked, so
                // subclasses are skipped.
                if (ImageChild.GetType().Name == "StackLayout")
                {
                    StackLayout stackChild = (StackLayout)ImageChild;
                    // If several entries share the ClassId, the loop keeps overwriting
                    // stackChildDelete, so only the last match is removed.
                    if (stackChild.ClassId == ImBtnStackChild.ClassId)
                    {
                        stackChildDelete = stackChild;
                    }
                }
            }
            //Remove Main View from image list
            if (stackChildDelete != null)
                ImageLayout.Children.Remove(stackChildDelete);

            // These removals and the DeleteImageList entry happen even when no matching layout was
            // found.
            ObjImageStreamDictionaryLis.Remove(ImBtnStackChild.ClassId);
            ObjImageFilePath.Remove(ImBtnStackChild.ClassId);

            DeleteImageList.Add(ImBtnStackChild.ClassId);

            // Writes the updated stream collection back under "ImageMemoryStreamList" so the
            // attributes dictionary reflects the deletion.
            ObjAttributesValueDictionary["ImageMemoryStreamList"] = ObjImageStreamDictionaryLis;

            // Runs after all removals, so the count matches the remaining attachments.
            SetImageCount();
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    #endregion
}
