// Stands in for SubtitlesParser's SubParser: reads a SubRip (.srt) stream.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SubtitlesParser.Classes.Parsers
{
	public class SubParser
	{
		// Each block: an index line, "hh:mm:ss,mmm --> hh:mm:ss,mmm", then text lines up to a blank line.
		public List<SubtitleItem> ParseStream(Stream stream)
		{
			var items = new List<SubtitleItem>();
			var reader = new StreamReader(stream);
			SubtitleItem item = null;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				int arrow = line.IndexOf("-->", StringComparison.Ordinal);
				if (line.Length == 0)
					item = null;
				else if (item == null && arrow > 0)
				{
					item = new SubtitleItem { StartTime = Milliseconds(line.Substring(0, arrow)), EndTime = Milliseconds(line.Substring(arrow + 3)) };
					items.Add(item);
				}
				else if (item != null)
					item.Lines.Add(line);
			}
			return items;
		}

		static int Milliseconds(string time)
		{
			return (int)TimeSpan.ParseExact(time.Trim(), @"hh\:mm\:ss\,fff", CultureInfo.InvariantCulture).TotalMilliseconds;
		}
	}
}
