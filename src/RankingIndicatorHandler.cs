/*
 * Fills one ranking row with its background, car icon and shadow, text colour and a shortened
 * name, then shifts the player's row 10 units left while other rows stay at x 0.
 */
using GarnoNo;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RankingIndicatorHandler : RGMonoBehaviour
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image carIcon;
    [SerializeField] private Image carShadow;
    [SerializeField] private TextMeshProUGUI rankingText;
    [SerializeField] private TextMeshProUGUI nameText;

    public void UpdateRanking(Color textColor, Sprite bgSprite, Sprite carSprite, string name, bool isPlayer = false)
    {
        backgroundImage.sprite = bgSprite;
        carShadow.sprite = carSprite;
        carIcon.sprite = carSprite;
        rankingText.color = nameText.color = textColor;
        nameText.text = ShortenName(name);

        var anchor = rectTransform.anchoredPosition;
        anchor.x = isPlayer ? -10f : 0f;
        rectTransform.anchoredPosition = anchor;

    }

    /// <summary>
    /// Names longer than 6 characters become their first 5 plus "..."; for example, "Racer1234"
    /// becomes "Racer...", while a 6-character name is kept whole.
    /// </summary>
    private string ShortenName(string name)
    {
        char[] nameChars = name.ToCharArray();

        if (nameChars.Length > 6)
        {
            name = $"{name.Substring(0, 5)}...";
        }

        return name;
    }
}
