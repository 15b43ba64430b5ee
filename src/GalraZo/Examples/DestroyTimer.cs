/*
 * Destroys its own GameObject a set time after Start.
 */
using UnityEngine;

// Auto destroys gameobject
namespace GalraZo.Examples
{
    public class DestroyTimer : MonoBehaviour
    {
        /// <summary>
        /// Delay in seconds, counted from Start.
        /// </summary>
        [SerializeField] private float time;

        // Start is called before the first frame update
        void Start()
        {
            Destroy(gameObject, time);
        }
    }
}
