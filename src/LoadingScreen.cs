/*
 * Each time it is enabled, shows a random sprite loaded from Resources and a random tip.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLRETOR
{
    public class LoadingScreen : MonoBehaviour
    {
        public Image image;
        public Text tipsText;
        public string[] tips;

        public string resourcesPath = "LoadingScreens/RASC";
        public int minSuffix = 1;
        public int maxSuffix = 8;

        void OnEnable()
        {
            Reload();
        }

        public void Reload()
        {
            // The suffix falls in [minSuffix, maxSuffix). With the defaults 1 and 8 it is 1 to 7,
            // so suffix 8 is never loaded.
            int suffix = Random.Range(0,100000) % (maxSuffix - minSuffix) + minSuffix;
            Sprite sprite = Resources.Load<Sprite>(resourcesPath + suffix);
            if(image != null)
            {
                image.sprite = sprite;
            }
            if(tips != null && tips.Length > 0) {
                tipsText.text = tips[Random.Range(0, tips.Length)];
            }
        }
    }
}
