/*
 * Plays named sound effects through AudioPlayer from one persistent component. Start preloads the
 * clips once, and every Play method routes to PlaySingleSound. PlaySingleSound respects the sound
 * setting and uses four channels in turn. App pause and resume are passed on to the player.
 */
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
  /// <summary>
  /// Next channel to use, cycling from 0 to 3.
  /// </summary>
  int channel;

  public static SoundManager instance;

  string gameButton = "click";
  public string gameCompleted = "gameCompleted";
  public string star = "star";
  public string die = "die";
  public string select = "select";
  public string coins = "coins";
  public string impactExtend = "impactExtend";
  public string buy = "buy";
  public string checkPoint = "checkPoint";
  public string diamond = "diamond";
  public string heart = "heart";
  /// <summary>
  /// Holds the volume of the last sound played, because each call overwrites it with its argument.
  /// </summary>
  public float soundVolume = 0.2f;

  void Awake()
  {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(this.gameObject);
    }
    else if (instance != null)
    {
      Destroy(this.gameObject);
    }
  }

  // Use this for initialization
  void Start()
  {
    // A throw skips the remaining loads and EndLoad and is only logged.
    try
    {
      AudioPlayer.Load(gameButton);
      AudioPlayer.Load(gameCompleted);
      AudioPlayer.Load(star);
      AudioPlayer.Load(die);
      AudioPlayer.Load(select);
      AudioPlayer.Load(coins);
      AudioPlayer.Load(impactExtend);
      AudioPlayer.Load(buy);
      AudioPlayer.Load(checkPoint);
      AudioPlayer.Load(diamond);
      AudioPlayer.EndLoad();
    }
    catch (Exception ex)
    {
      Debug.Log(ex.ToString());
    }
  }

  /// <summary>
  /// Does nothing when sound is off. Channels go 0, 1, 2, 3, 0, so a fifth sound reuses the first
  /// sound's channel.
  /// </summary>
  public void PlaySingleSound(string type, float pitch = 1f, float soundVolume = 0.2f)
  {
    if (Configuration.instance.SoundIsOn())
    {
      this.soundVolume = soundVolume;
      AudioPlayer.Play(channel, type, soundVolume, false, pitch);
      channel++;
      if (channel == 4) channel = 0;
    }
  }

  public void PlayGameButton()
  {
    PlaySingleSound(gameButton);
  }

  public void PlaySelect()
  {
    PlaySingleSound(select);
  }

  public void PlayGameCompleted()
  {
    PlaySingleSound(gameCompleted);
  }

  public void PlayHeart()
  {
    PlaySingleSound(heart);
  }

  public void PlayDie()
  {
    PlaySingleSound(die);
  }

  public void PlayStar()
  {
    PlaySingleSound(star);
  }

  public void PlayCheckPoint()
  {
    PlaySingleSound(checkPoint, 1f, 0.8f);
  }

  public void PlayCollect()
  {
    PlaySingleSound(coins);
  }

  public void PlayCoins()
  {
    PlaySingleSound(coins, 1f, 0.7f);
  }

  public void PlayImpactExtend(float pitch = 1f)
  {
    // A remote volume at or below 0.01 silences this effect. Otherwise the remote value replaces
    // the default volume.
    if (RemoteCfg.GetFloat(RemoteCfg.Key.PerfectMode_SoundVolume) > 0.01f)
    {
      PlaySingleSound(impactExtend, pitch, RemoteCfg.GetFloat(RemoteCfg.Key.PerfectMode_SoundVolume));
    }
  }

  public void PlayBuy()
  {
    PlaySingleSound(buy);
  }

  public void PlayDiamond()
  {
    PlaySingleSound(diamond);
  }

  /// <summary>
  /// Pauses the player when the app goes to the background and resumes it on return.
  /// </summary>
  void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      AudioPlayer.Pause();
    }
    else
    {
      AudioPlayer.Resume();
    }
  }
}
