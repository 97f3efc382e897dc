using GarnoNo;
using TMPro;
using UnityEngine;

public class ScoreText : RGMonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI meshPro;
    // Start is called before the first frame update
    void Start() {
        SetText("0.0 m");
    }

    public void SetText(string text) {
        meshPro.SetText(text);    
    }
}
