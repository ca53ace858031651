/*
 * Plain field holder for one company's name, number, key, next customer and order numbers, and day
 * counts.
 */
namespace priroVan
{
	public class CompanyInfo
	{
		public string CompanyName;
		public int  CompanyNum;
		public string EncryptionKey;
		public int NextCustNum;
		public int NextOrderNum;
		public int DaysToPreview;
		public int DaysToCheckServer;

		public CompanyInfo()
		{
		}
	}
}
