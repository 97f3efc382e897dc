/*
 * Shows the player's car sprite and ordinal rank. Ranks are zero-based: UpdateRanking hides the
 * indicator for ranks 0 to 2 (places 1 to 3) and shows it from place 4 onward.
 */
using UnityEngine;
using UnityEngine.UI;

using GarnoNo;

using TMPro;

public class PlayerRankingIndicatorHandler : RGMonoBehaviour
{
    [SerializeField]
    Image backgroundImage;
    [SerializeField]
    Image carIcon, carShadow;
    [SerializeField]
    TextMeshProUGUI rankingText, nameText;

    public void SetDetails(Sprite carSprite, int rank)
    {
        carIcon.sprite = carSprite;
        carShadow.sprite = carSprite;
        rankingText.text = (rank+1).GetOrderText();
    }

    public void UpdateRanking(int rank)
    {
        // For example, rank 2 gives place 3 and the indicator is hidden, while rank 3 shows place
        // 4.
        if(rank+1 < 4)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            rankingText.text = (rank+1).GetOrderText();
        }
    }

    string ShortenName(string name)
    {
        char[] chars = name.ToCharArray();

        if (chars.Length > 8)
        {
            // Names longer than eight characters keep their first five plus "...", so "Concepcion"
            // becomes "Conce...". An eight-character name stays whole.
            name = string.Format("{0}{1}", name.Substring(0, 5), "...");
        }

        return name;
    }
}
