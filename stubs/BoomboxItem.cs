// Stand-in for the game's boombox: the list of songs it plays, its Start, and StartMusic, which
// plays a song picked at random from that list or stops playing.
using UnityEngine;

public class BoomboxItem : MonoBehaviour
{
    public AudioClip[] musicAudios = new AudioClip[0];
    // Stand-in only: the clip that is playing, or null.
    public AudioClip playingClip;
    private readonly System.Random random = new System.Random();

    public void Start()
    {
    }

    public void StartMusic(bool startMusic)
    {
        playingClip = startMusic && musicAudios.Length > 0 ? musicAudios[random.Next(musicAudios.Length)] : null;
    }
}
