/*
 * Shows the record activity's attachments as rows in ImageLayout and opens them when tapped.
 * AddImageToImageLayout adds one row per attachment, either a 150-unit thumbnail or a name label,
 * each with a delete button, and tags every control in the row with the same ClassId. On a tap,
 * OnTapGestureRecognizerTapped_Tapped uses that ClassId to find the bytes in
 * ObjImageStreamDictionaryLis. A label's file is written to the cache directory, then opened in an
 * in-app WebView if it is a PDF or by the system launcher otherwise. An image is shown on a pushed
 * page whose Exit button calls Done.
 */
using CommunityToolkit.Maui.Behaviors;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Models;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
	/// <summary>
	/// The sender's type picks the path: a Label is a file to write and open, and anything else is
	/// cast to Image and previewed. Any exception, including a failed cast, is tracked and its
	/// message shown to the user.
	/// </summary>
	private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
	{
		try
		{
			string FileExtention = string.Empty;

			if (sender is Label)
			{
				Label LabelObj = sender as Label;

				string FilePath = string.Empty;

				var matchedEntry = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).FirstOrDefault();
				// The key found is the ClassId itself, so it becomes the file's base name, and the
				// extension chosen below is appended after it.
				string FileNameWithOutExtention = matchedEntry.Key;

				#region Check Filename extention
				// The extension comes from the case-insensitive ending of the ClassId.
				if ( LabelObj.ClassId.ToLower().EndsWith("MP4".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("MOV".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("AVI".ToLower()) )
				{
					if (LabelObj.ClassId.ToLower().EndsWith("MP4".ToLower()))
					{
						FileExtention = "mp4";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("MOV".ToLower()))
					{
						FileExtention = "mov";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("AVI".ToLower()))
					{
						FileExtention = "avi";
					}
				}

				if (LabelObj.ClassId.ToLower().EndsWith("DOC".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("DOCX".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("RTF".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("TXT".ToLower()))
				{
					if (LabelObj.ClassId.ToLower().EndsWith("DOCX".ToLower()))
					{
						FileExtention = "docx";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("DOC".ToLower()))
					{
						FileExtention = "doc";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("RTF".ToLower()))
					{
						FileExtention = "rtf";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("TXT".ToLower()))
					{
						FileExtention = "txt";
					}
				}

				if (LabelObj.ClassId.ToLower().EndsWith("XLS".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("XLSX".ToLower()) || LabelObj.ClassId.ToLower().EndsWith("CSV".ToLower()))
				{
					if (LabelObj.ClassId.ToLower().EndsWith("XLSX".ToLower()))
					{
						FileExtention = "xlsx";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("XLS".ToLower()))
					{
						FileExtention = "xls";
					}
					else if (LabelObj.ClassId.ToLower().EndsWith("CSV".ToLower()))
					{
						FileExtention = "csv";
					}
				}

				if (LabelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
				{
					FileExtention = "pdf";
				}
				#endregion
				// Example: ClassId "notes.TXT" lowercases to end with "txt", so FileExtention is
				// "txt" and the path is the cache directory plus "notes.TXT.txt". If no suffix
				// matched, FileExtention stays empty and the name ends with a bare dot.
				FilePath = Path.Combine(FileSystem.CacheDirectory, $"{FileNameWithOutExtention}.{FileExtention}");

				// If no entry has this key the list is empty, so indexing [0] throws and control
				// goes to the catch block. WriteAllBytes overwrites any file already at that path.
				var matchingEntries = ObjImageStreamDictionaryLis.Where(x => x.Key == LabelObj.ClassId).ToList();

				File.WriteAllBytes(FilePath, matchingEntries[0].Value.ToArray());
				if (LabelObj.ClassId.ToLower().EndsWith("PDF".ToLower()))
				{
					// PDFs are shown in-app by loading the cached file's file URI into a WebView,
					// on a page pushed onto the main page's navigation stack.
					var webView = new WebView();
					webView.Source = new UrlWebViewSource { Url = new Uri(FilePath).AbsoluteUri };
					var pdfpage = new ContentPage
					{
						Title = "PDFViewer",
						Content = webView
					};

					await Application.Current.MainPage.Navigation.PushAsync(pdfpage, true);
				}
				else
				{
					// Other types go to the platform launcher, which hands the cached file to an
					// external app.
					await Launcher.OpenAsync(new OpenFileRequest($"{FileNameWithOutExtention}.{FileExtention}", new ReadOnlyFile(FilePath)));
				}
			
			}
			else
			{
				Image ImageObj = (Image)sender;

				// The image is later built from bytearray[0], so a missing key throws into the
				// catch block here too.
				var bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();

				StackLayout mainLayout = new StackLayout();
				
				StackLayout stackLayout = new StackLayout
				{
					Children =
					{
						new Button
						{
							Text = "Exit",
							Command = new Command(() =>
							{
								this.Done();
							}),
							HorizontalOptions = LayoutOptions.EndAndExpand
						}
					},
					Spacing = 0,
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(10, 10, 10, 10)
				};
				// The stream factory creates a fresh MemoryStream each time the source is read, so
				// the image can be reloaded from the same bytes.
				Image myImage = new Image
				{
					Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray())),
				};

				mainLayout.Children.Add(stackLayout);
				mainLayout.Children.Add(myImage);
				// Create the ContentPage
				ContentPage imagepage = new ContentPage
				{
					Title = $"Image Gallery",
					Content = mainLayout
				};
				// Pushed on this page's own Navigation, which is the stack Done pops when Exit is
				// pressed.
				await this.Navigation.PushAsync(imagepage, true);
			}
			
		}
		catch (Exception ex)
		{
			Crashes.TrackError(ex);
			Common.DisplayExceptionMessage(ex.Message);
		}

		
	}
	/// <summary>
	/// Pops the top page only when the view model is not busy, so pressing Exit does nothing during
	/// work. The PopAsync task is not awaited.
	/// </summary>
	public void Done()
	{
		if (!recordActivityUpdateFormViewModel.IsBusy)
		{
			this.Navigation.PopAsync();
		}
	}

	/// <summary>
	/// Adds nothing when ImageLayout is null. The row, its visual and its delete button all carry
	/// ClassID, so the tap and delete handlers can tell which attachment was touched.
	/// </summary>
	public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
	{
		try
		{
			// This split is case-insensitive. Only a ClassID containing one of these tokens
			// becomes a name label, and every other ClassID is shown as a thumbnail.
			if (!ClassID.ToUpper().Contains("PDF") && !ClassID.ToUpper().Contains("DOC") && !ClassID.ToUpper().Contains("DOCX") && !ClassID.ToUpper().Contains("RTF") && !ClassID.ToUpper().Contains("TXT") && !ClassID.ToUpper().Contains("XLS") && !ClassID.ToUpper().Contains("XLSX") && !ClassID.ToUpper().Contains("CSV") && !ClassID.ToUpper().Contains("MP4") && !ClassID.ToUpper().Contains("AVI") && !ClassID.ToUpper().Contains("MOV"))
			{
				if (ImageLayout != null)
				{
					// Thumbnail rows get a 100-unit left margin, while label rows use 10.
					StackLayout StackObj = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Spacing = 0,
						Margin = new Thickness(100, 10, 10, 10),
						ClassId = ClassID
					};

					Image? ImageObj = new Image
					{
						Source = ImageSource.FromStream(() => new MemoryStream(ImgBytArray)),
						HeightRequest = 150,
						WidthRequest = 150,
						ClassId = ClassID,
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.Center,
						Aspect = Aspect.AspectFit
					};
					ImageButton imageButton = new ImageButton
					{
						ClassId = ClassID,
						Source = "cross_in_circle.png",
						BackgroundColor = Colors.LightGray,
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Start,
					};
					// Both row kinds share BTNDelete_Clicked for deletion.
					imageButton.Clicked += BTNDelete_Clicked;

					StackObj.Children.Add(ImageObj);
					StackObj.Children.Add(imageButton);

					ImageLayout.Children.Add(StackObj);
					// Tapping the thumbnail raises the shared GalleryImageTapGestureRecognizer,
					// with the Image as the tapped view.
					ImageObj.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
				}
			}
			else
			{
				if (ImageLayout != null)
				{
					var StackObj = new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Spacing = 0,
						Margin = new Thickness(10, 10, 10, 10),
						ClassId = ClassID
					};

					var LabelObj = new Label
					{
						ClassId = ClassID,
						Text = ClassID + "   ",
						FontSize = 12,
						HorizontalOptions = LayoutOptions.Center
					};
					ImageButton imageButton = new ImageButton
					{
						ClassId = ClassID,
						Source = "cross_in_circle.png",
						BackgroundColor = Colors.Transparent,
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Start,
					};
					imageButton.Clicked += BTNDelete_Clicked;


					StackObj.Children.Add(LabelObj);
					StackObj.Children.Add(imageButton);

					ImageLayout.Children.Add(StackObj);
					LabelObj.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
				}
			}
			
		}
		catch(Exception Ex)
		{
			// Failures here are only tracked, and unlike the tap handler no message is shown.
			Crashes.TrackError(Ex);
		}
	}
}
