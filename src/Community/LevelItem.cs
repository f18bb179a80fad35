/*
 * Displays one community level row. CommunityLevels fills its public text fields directly and sets
 * rating and difficulty fills, the played-before marker and approval icons through its methods.
 * The serialized private fields hold the images and objects that those methods toggle or fill.
 */
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Community
{
    public class LevelItem : MonoBehaviour
    {
        public Text LevelName;
        public Button PlayButton;

        public Text CreatorName;
        public RawImage CreatorImage;

        public Text Stats_PlayCount;
		public Text Diamonds;
		public Text SizeX;
		public Text SizeY;

		/// <summary>
		/// Expects a value from 0 to 1, which becomes the image fill. CommunityLevels passes the
		/// average divided by 5, so 2.5 fills half.
		/// </summary>
		public void SetRating(float starsUnit)
        {
            StarsRating.fillAmount = starsUnit;
        }

		public void SetDifficulty(float starsUnit)
        {
            StarsDifficulty.fillAmount = starsUnit;
        }

        public void SetPlayedBefore(bool playedBefore)
        {
            PlayedBefore.gameObject.SetActive(playedBefore);
        }

        /// <summary>
        /// Used for lists where approval is not relevant, so no icon shows.
        /// </summary>
        public void HideApprovalStatus()
        {
            Approval_approved.SetActive(false);
            Approval_disapproved.SetActive(false);
            Approval_waiting.SetActive(false);
        }

        /// <summary>
        /// All three icons are hidden first, so at most one is shown. A null or unlisted status
        /// leaves every icon hidden.
        /// </summary>
        public void SetApprovalStatus(LevelApprovalStatus? approvalStatus)
        {
            Approval_approved.SetActive(false);
            Approval_disapproved.SetActive(false);
            Approval_waiting.SetActive(false);
            if(approvalStatus.HasValue)
            {
                switch(approvalStatus.Value)
                {
                    case LevelApprovalStatus.APPROVED:
                        Approval_approved.SetActive(true);
                        break;
                    case LevelApprovalStatus.DISAPPROVED:
                        Approval_disapproved.SetActive(true);
                        break;
                    case LevelApprovalStatus.UNAPPROVED:
                        Approval_waiting.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }

        [SerializeField]
        private RectTransform PlayedBefore;

        [SerializeField]
        private GameObject Approval_approved;

        [SerializeField]
        private GameObject Approval_waiting;

        [SerializeField]
        private GameObject Approval_disapproved;

        [SerializeField]
        private Image StarsRating;

        [SerializeField]
        private Image StarsDifficulty;
    }
}
