// Stands in for SubtitlesParser's SubtitleItem: one subtitle, its times in milliseconds and its text lines.
using System.Collections.Generic;

namespace SubtitlesParser.Classes
{
	public class SubtitleItem
	{
		public int StartTime;
		public int EndTime;
		public List<string> Lines = new List<string>();
	}
}
