/*
 * Holds image build settings, defaulting to 96 DPI PNG output with both the image file and
 * settings flags set to encrypted.
 */
namespace priroVan
{
	public class ImageBuildOptions
	{
		public int ImageDPI;
		public bool IsImageFileEncrypted;
		public string ImageType;
		public bool AreSettingsEncrypted;

		public ImageBuildOptions()
		{
			ImageDPI = 96;
			IsImageFileEncrypted = true;
			ImageType = "PNG";
			AreSettingsEncrypted = true;
		}
	}
}
