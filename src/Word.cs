using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The word the runner spells with the letters it collects. Keeps "wordRequiredLetters", the number
/// of letters still needed.
/// </summary>
public class Word : MonoBehaviour {

	public string word = "LAMP";
	public TextMesh text;

	string collected;

	void Awake() {
		collected = PlayerPrefs.GetString("word_collected", string.Empty);
		UpdateWord();
	}

	List<char> Needed() {
		List<char> needed = new List<char>(word);
		foreach (char c in collected)
			needed.Remove(c);
		return needed;
	}

	/// <summary>
	/// A letter that is still needed, or ' ' when the word is complete.
	/// </summary>
	public char GetPassiveLetter() {
		List<char> needed = Needed();
		if (needed.Count == 0)
			return ' ';
		return needed[Random.Range(0, needed.Count)];
	}

	public void TakeLetter(char letter) {
		if (!Needed().Contains(letter))
			return;
		collected += letter;
		PlayerPrefs.SetString("word_collected", collected);
		UpdateWord();
	}

	void UpdateWord() {
		SPlayerPrefs.SetInt("wordRequiredLetters", Needed().Count);
		if (!text)
			return;
		List<char> left = new List<char>(collected);
		string shown = string.Empty;
		foreach (char c in word)
			shown += left.Remove(c) ? c : '_';
		text.text = shown;
	}
}
