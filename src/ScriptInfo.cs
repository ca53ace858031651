/*
 * Mutable record for one script document's identity, paging, zoom and string flags, whose
 * constructor starts it as not a sample, at page 0 and zoom 100, with libretto and score pages at
 * 1.
 */
namespace priroVan
{
	public class ScriptInfo
	{
		public int Id;
		public int CompanyNum;
		public int PageNumber;
		public int ZoomFactor;
		public int PageCount;
		public int ScoreStartPageNum;
		public int PageNumLibretto;
		public int PageNumScore;
		public string ProductionName;
		public string Code;
		public string DocType;
		public string Favorite;
		public string FileUploaded;
		public string ExpirationDate;
		public string IsDownloaded;
		public string IsSample;
		public string DateExpirationLastChecked;

		public ScriptInfo()
		{
			IsSample = "N";
			PageNumber = 0;
			ZoomFactor = 100;
			ScoreStartPageNum = 0;
			PageNumLibretto = 1;
			PageNumScore = 1;
			DateExpirationLastChecked = "2000-01-01";
		}
	}
}
