/*
 * Editor-assignable resource grouping a flower's textures, a count and an MP3 sound.
 */
using Godot;

[GlobalClass]
public partial class FlowerSpriteBundle : Resource
{
	[Export]
	public int numSprites;
	[Export]
	public Texture2D[] Sprites;
	[Export]
	public AudioStreamMP3 audio;
}
