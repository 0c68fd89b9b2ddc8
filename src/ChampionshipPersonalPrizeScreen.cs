/*
 * Shows a prize code and, when the mail button is pressed, opens a mail draft whose body contains
 * that code.
 */
using UnityEngine;

public class ChampionshipPersonalPrizeScreen : IScreen {

	private const string email = "prize@contest.example";
	[SerializeField] private UILabel codeTxt;
	[SerializeField] private UIButton mailBtn;

	private string code;
	public string subject = "I`m the Winner!";
	/// <summary>
	/// Format string with the code as its only argument, e.g. code AB12 gives My code is "AB12".
	/// </summary>
	public string body = "My code is \"{0}\"";

	private void Awake(){
		mailBtn.AddOnClick(new EventDelegate(onMailClick));
	}

	private void onMailClick(){
		SendEmail ();
	}

	/// <summary>
	/// SendEmail uses whatever code was set last.
	/// </summary>
	public void SetCode(string code){
		this.code = code;
		codeTxt.text = this.code;
	}

	private void SendEmail(){
		string mailBody = string.Format (body, this.code);
		// Subject and body are URL-escaped with spaces as %20, since mail clients may show a plus
		// sign literally.
		Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", email, MyEscapeURL(subject), MyEscapeURL(mailBody)));
	}
	
	string MyEscapeURL (string url) {
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
