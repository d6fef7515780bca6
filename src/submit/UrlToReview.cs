/*
 * Static text for the review prompt: a title, message and button labels for current systems, plus
 * an ios6-prefixed set. PopupWindow picks one set in Start.
 */
namespace submit
{
	public class UrlToReview
	{
		public static string title = "【つくれん】";
		public static string late = "後で";
		public static string url = "market://details?id=com.example.android.iamgod";
		public static string mes = "ワールドクリア\nおめでとうございます！\nここまでの感想を\nお聞かせください！";
		public static string yes = "感想を書く";
		public static string no_forever = "再表示\nしない";

		public static string ios6Title = "ワールドクリア！\n感想をお聞かせください！";
		public static string ios6Mes = string.Empty;
		public static string ios6Yes = "感想を書く";
		public static string ios6late = "後で";
		public static string ios6no_forever = "再表示しない";
	}
}
