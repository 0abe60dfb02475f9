/*
 * Shows "Score N$" and pads scores below 10 with two spaces, e.g. 7 gives "Score   7$".
 */
using Godot;

public partial class ScoreLabel : Label
{
	public void SetText(int score)
	{
		Text = "Score ";
		if(score < 10) Text += "  ";
		Text += score + "$"; 
	}
}
