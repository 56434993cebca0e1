/*
 * Defines a two-value generic pair with a static factory, and a MonoBehaviour that on Start parses
 * the subtitle file at pathToSrtFile and logs the result.
 */
using UnityEngine;

using System.IO;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine.Events;
using SubtitlesParser.Classes;
using SubtitlesParser.Classes.Parsers;

public class Tuple<T, U> {
    public Tuple(T item1, U item2) {
        Item1 = item1;
        Item2 = item2;
    }

    public T Item1 {
        get; private set;
    }

    public U Item2 {
		get; private set;
    }
}

public static class Tuple {
    public static Tuple<T, U> Create<T, U>(T item1, U item2) {
        return new Tuple<T, U>(item1, item2);
    }
}


public class test : MonoBehaviour {
	public string pathToSrtFile;

	void Start() {
		SubParser parser = new SubParser();
		// The using block closes the file stream once parsing ends, even when parsing throws.
		using (FileStream fileStream = System.IO.File.OpenRead(pathToSrtFile)) {
			List<SubtitleItem> items = parser.ParseStream(fileStream);
			Debug.Log("Output " + items);
		}
	}

	void Update() {

	}
}
