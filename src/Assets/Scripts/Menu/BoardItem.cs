/*
 * Fills one leaderboard row with a UserEntry's name, localized score, rank, level and avatar for a
 * given board. Setup fills a list row, and SetupMe fills the player's pinned row. Both start
 * UpdateProfilePhoto, which downloads the avatar, rounds it and swaps it in, keeping
 * BoardManager's default sprite until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BoardItem : MonoBehaviour
{
    public Image bg;
    public Image rankBg;
    public Image avatarImage;
    public Text nameText;
    public Text scoreText;
    public Text levelText;
    public Text rankText;
    /// <summary>
    /// Last avatar URL requested. UpdateProfilePhoto uses it to skip repeat downloads and to drop
    /// replies for a URL that has since been replaced.
    /// </summary>
    public string photoUrl;

    public void Setup(UserEntry entry, string boardID)
    {
        nameText.text = entry.name;
        if (entry.scores != null && entry.scores.ContainsKey(boardID))
            scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", Util.KiloFormat(entry.scores[boardID]));
        else scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", "0");

        // entry.ranks must contain boardID here, unlike scores, which is checked above.
        rankText.text = entry.ranks[boardID].ToString();

        if (entry.photoUrl != null)
        {
            StartCoroutine(UpdateProfilePhoto(entry.photoUrl));
        }
        else
        {
            avatarImage.sprite = BoardManager.instance.avatarDefault;
        }
        // The signed-in player's own row is highlighted and shows the locally stored game level
        // instead of the entry's level.
        if (CoreUser.instance.user != null && entry.auId == CoreUser.instance.user.auId)
        {
            levelText.text = "Lvl: " + CoreData.GetGameLevel().ToString();
            bg.enabled = true;
        }
        else
        {
            bg.enabled = false;
            levelText.text = entry.level > 0 ? "Lvl: " + entry.level.ToString() : "Lvl: --";
        }
    }

    public void SetupMe(UserEntry entry, long rank, int score)
    {
        nameText.text = entry.name;

        scoreText.text = LocalizationManager.instance.GetLocalizedValue("SCORE_X").Replace("{0}", score > 0 ? Util.KiloFormat(score) : "--");
        // A score of zero or less means no result, so both score and rank read "--".
        rankText.text = score > 0 ? rank.ToString() : "--";
        levelText.text = "Lvl: " + CoreData.GetGameLevel().ToString();
        // A rank equal to the query cap means the fetch hit its limit, so 999 shows as "999+".
        if (rank == BoardManager.maximumRankLoaded)
        {
            rankText.text = BoardManager.maximumRankLoaded.ToString() + "+";
        }

        // Unity cannot start a coroutine on an inactive object, so the download only starts while
        // this row is active.
        if (entry.photoUrl != null && this.gameObject.activeSelf)
        {
            StartCoroutine(UpdateProfilePhoto(entry.photoUrl));
        }
        else
        {
            avatarImage.sprite = BoardManager.instance.avatarDefault;
        }
    }
    private IEnumerator UpdateProfilePhoto(string url)
    {
        if (photoUrl != url)
        {
            photoUrl = url;
            avatarImage.sprite = BoardManager.instance.avatarDefault;
            using (WWW www = new WWW(url))
            {
                yield return www;
                // photoUrl is checked again after the wait so that a later request for another URL
                // wins. Any exception from rounding or sprite creation is swallowed, which leaves
                // the default avatar in place.
                if (www.error == null && photoUrl == url)
                {
                    try
                    {
                        Texture2D myTexture2D = Util.RoundTexture(www.texture);
                        avatarImage.sprite = Sprite.Create(myTexture2D, new Rect(0, 0, myTexture2D.width, myTexture2D.height), new Vector2(0, 0));
                        www.Dispose();
                    }
                    catch { }
                }
            }
        }
    }
}
