using UnityEngine;
using UnityEngine.UI;

namespace Community
{
    /// <summary>
    /// A row of five clickable stars: a click on the n-th star sets the rating to n, and the
    /// filled part of the stars image shows it. No rating until one is set or loaded.
    /// </summary>
    public class CommunityLevelRatingClick : MonoBehaviour
    {
        public Button[] StarButtons;
        public Image StarsFill;

        float rating = 0f;

        void Awake()
        {
            for (int i = 0; i < StarButtons.Length; i++)
            {
                int stars = i + 1;
                StarButtons[i].onClick.AddListener(() => Rating = stars);
            }
            showRating();
        }

        public bool HasRating
        {
            get { return rating > 0f; }
        }

        /// <summary>0..5 stars.</summary>
        public float Rating
        {
            get { return rating; }
            set
            {
                rating = Mathf.Clamp(value, 0f, StarButtons.Length);
                showRating();
            }
        }

        void showRating()
        {
            if (StarsFill != null)
            {
                StarsFill.fillAmount = rating / StarButtons.Length;
            }
        }
    }
}
