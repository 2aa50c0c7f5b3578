/*
 * Holds the audio clips for one named sound pack, assigned in the inspector. The inhale,
 * inhale-retain, exhale, exhale-retain and background groups each have a loop plus short and long
 * fade-in and fade-out clips. The two retain groups each add one extra clip. Nothing in this class
 * plays or selects the clips.
 */
using UnityEngine;

public class SoundPack : MonoBehaviour {
  public string packName;

  public AudioClip inhaleLoop;
  public AudioClip inhaleShortFadeIn;
  public AudioClip inhaleShortFadeOut;
  public AudioClip inhaleLongFadeIn;
  public AudioClip inhaleLongFadeOut;

  public AudioClip inhaleRetainLoop;
  public AudioClip inhaleRetainShortFadeIn;
  public AudioClip inhaleRetainShortFadeOut;
  public AudioClip inhaleRetainLongFadeIn;
  public AudioClip inhaleRetainLongFadeOut;
  public AudioClip inhaleRetain1pt25;

  public AudioClip exhaleLoop;
  public AudioClip exhaleShortFadeIn;
  public AudioClip exhaleShortFadeOut;
  public AudioClip exhaleLongFadeIn;
  public AudioClip exhaleLongFadeOut;

  public AudioClip exhaleRetainLoop;
  public AudioClip exhaleRetainShortFadeIn;
  public AudioClip exhaleRetainShortFadeOut;
  public AudioClip exhaleRetainLongFadeIn;
  public AudioClip exhaleRetainLongFadeOut;
  public AudioClip exhaleRetain1pt25;

  public AudioClip backgroundLoop;
  public AudioClip backgroundShortFadeIn;
  public AudioClip backgroundShortFadeOut;
  public AudioClip backgroundLongFadeIn;
  public AudioClip backgroundLongFadeOut;
}
