/*
 * Formats seconds as "Time m:ss", e.g. 125.7 gives "Time 2:05".
 */
using Godot;

public partial class TimeLabel : Label
{
	public void SetTime(double time)
	{
		int ss = (int) time;
		int mm = ss/60;
		ss %= 60;

		Text = "Time " + mm + ":";
		if(ss < 10)
			Text += "0";
		
		Text += ss;
	}
}
