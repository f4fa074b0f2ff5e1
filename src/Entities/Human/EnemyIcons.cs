using UnityEngine;

namespace Entities.Human
{
    /// <summary>
    /// The marks shown over a guard: alert, question and stun, each a child object shown or hidden.
    /// </summary>
    public class EnemyIcons : MonoBehaviour
    {
        [SerializeField] private GameObject alert;
        [SerializeField] private GameObject question;
        [SerializeField] private GameObject stun;

        public void AlertMark(bool state)
        {
            alert.SetActive(state);
        }

        public void QuestionMark(bool state)
        {
            question.SetActive(state);
        }

        public void StunMark(bool state)
        {
            stun.SetActive(state);
        }

        public void HideAll()
        {
            AlertMark(false);
            QuestionMark(false);
            StunMark(false);
        }
    }
}
