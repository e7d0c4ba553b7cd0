namespace Common
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LoadingAnimate : MonoBehaviour
    {
        protected Image imageView;
        protected long tics;

        // Use this for initialization
        void Start()
        {
            imageView = gameObject.GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            // Rotates clockwise at 100 degrees per second regardless of frame rate; a full turn
            // takes 3.6 seconds. Throws if the object has no Image, since imageView stays null.
            imageView.transform.Rotate(new Vector3(0, 0, -100 * Time.deltaTime));
        }
    }
}
