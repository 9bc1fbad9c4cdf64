/*
 * Holds a titled question with one to three answers and, through the Ask coroutine, shows it as a
 * native alert on iOS or Android and waits for the reply. A SetNOptions call must come first to
 * fill the answers and reset answer to -1; the alert is given this GameObject's name, and
 * AlertBtnClicked maps a clicked label back to its index.
 */
using System.Collections;
using UnityEngine;

public class Question : MonoBehaviour
{
	public string title;

	public string text;

	public int answer;

	private string[] answers;

	private void Start()
	{
	}

	public void Set1Option(string title, string text, string a0)
	{
		this.Setup(title, text);
		this.answers = new string[1];
		this.answers[0] = a0;
	}

	public void Set2Options(string title, string text, string a0, string a1)
	{
		this.Setup(title, text);
		this.answers = new string[2];
		this.answers[0] = a0;
		this.answers[1] = a1;
	}

	public void Set3Options(string title, string text, string a0, string a1, string a2)
	{
		this.Setup(title, text);
		this.answers = new string[3];
		this.answers[0] = a0;
		this.answers[1] = a1;
		this.answers[2] = a2;
	}

	private void Setup(string title, string text)
	{
		this.title = title;
		this.text = text;
		this.answer = -1;
	}

	public IEnumerator Ask()
	{
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			// On any other platform the last answer is chosen at once, for example index 1 when
			// there are two options.
			this.answer = this.answers.Length - 1;
			yield break;
		}
		switch (this.answers.Length)
		{
		case 1:
			AlertDialog.OpenAlert1(this.title, this.text, this.answers[0], base.gameObject.name);
			break;
		case 2:
			AlertDialog.OpenAlert2(this.title, this.text, this.answers[0], this.answers[1], base.gameObject.name);
			break;
		case 3:
			AlertDialog.OpenAlert3(this.title, this.text, this.answers[0], this.answers[1], this.answers[2], base.gameObject.name);
			break;
		default:
			yield break;
		}
		// Waits until AlertBtnClicked sets answer; a label that matches no answer leaves it at -1,
		// and with duplicate labels the first match wins.
		while (this.answer == -1)
		{
			yield return null;
		}
		yield break;
	}

	private void AlertBtnClicked(string btn)
	{
		for (int i = 0; i < this.answers.Length; i++)
		{
			if (this.answers[i] == btn)
			{
				this.answer = i;
				return;
			}
		}
	}
}
