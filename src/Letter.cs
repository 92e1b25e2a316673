/*
 * While the letter is still a space, each frame asks the object named "word" for one and shows it.
 */
using UnityEngine;

public class Letter : MonoBehaviour {
	
	public char letter = ' ';
	
	void Start () {
		
	}

	void Update () {

		//set letter to object.
		if(letter == ' ' && GameObject.Find("word") != null){
			
			letter = GameObject.Find("word").GetComponent<Word>().GetPassiveLetter();
			gameObject.GetComponent<TextMesh>().text = letter.ToString();
			
		}
		
	}

}
