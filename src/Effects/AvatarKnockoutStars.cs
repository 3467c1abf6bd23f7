/*
 * Orbits a ring of star transforms while the linked avatar's entity is dead. The object hides
 * itself in Awake, the entity's death event shows it and resurrection hides it again. While it is
 * shown, Update moves each star around an ellipse flattened vertically by yScale.
 */
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Records;
using UnityEngine;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Effects
{
    public class AvatarKnockoutStars : MonoBehaviour
    {
        [SerializeField] private Avatar    avatar;
        [SerializeField] private float     speed  = 360f;
        [SerializeField] private float     radius = 5f;
        [SerializeField] private float     yScale = 0.5f;
        [SerializeField] private Transform[] stars;
        private                  float[]     angles;

        private void Awake()
        {
            // Stars start evenly spaced: with 4 stars the angles are 0, 90, 180 and 270 degrees.
            angles = new float[stars.Length];
            for (var i = 0; i < angles.Length; i++)
            {
                angles[i] = i * (360f / angles.Length);
            }

            // The event subscriptions below stay live while the object is inactive, which is how
            // the death event can switch it back on.
            gameObject.SetActive(false);
            avatar.entity.onDie       += OnDied;
            avatar.entity.onResurrect += OnResurrect;
        }

        private void OnDestroy()
        {
            avatar.entity.onDie       -= OnDied;
            avatar.entity.onResurrect -= OnResurrect;
        }

        private async Task OnDied(DeathRecord record)
        {
            gameObject.SetActive(true);
        }

        private async Task OnResurrect()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            for (var i = 0; i < stars.Length; i++)
            {
                angles[i] = Mathf.Repeat(angles[i] + Time.deltaTime * speed, 360);
                stars[i].localPosition =
                    new Vector2(Mathf.Sin(angles[i] * Mathf.Deg2Rad) * radius, Mathf.Cos(angles[i] * Mathf.Deg2Rad) * (radius * yScale));
            }
        }
    }
}
