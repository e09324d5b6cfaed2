/*
 * Makes UI labels and buttons. A button is a label with a Button added to the same object, which
 * Host.Press and UIDrawer rely on to read its text. Each object is named after its text, and
 * Resources.resources must be set first, since every label takes its font from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FenveRia.EarnStartingItems
{
    public class Util : MonoBehaviour
    {
        public static Util util = null;

        public Text CreateText(Transform parent, string text)
        {
            GameObject textObject = new GameObject(text);
            textObject.transform.SetParent(parent);
            Text label = textObject.AddComponent<Text>();
            label.font = Resources.resources.font;
            label.text = text;
            return label;
        }

        public Button CreateButton(Transform parent, string text, UnityAction action)
        {
            Button button = CreateText(parent, text).gameObject.AddComponent<Button>();
            button.onClick.AddListener(action);
            return button;
        }
    }
}
