/*
 * Switches between tabbed pages. OpenTab shows the page at the given index, tints its tab with
 * activeColor and every other tab with inactiveColor, stores the index and raises onTabChanged.
 * Start opens the inspector-set activeTab, then wires each tab button to open its own page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Water
{
    /// <summary>
    /// A group of tabs that can contain any number of tabs.
    /// Only one tab can be active at a time.
    /// </summary>
    public sealed class TabGroup : MonoBehaviour
    {
        public Color activeColor;
        public Color inactiveColor;

        public TabbedPage[] pages;
        public int activeTab;

        public OnTabChangedEvent onTabChanged;

        [System.Serializable]
        public class OnTabChangedEvent : UnityEvent<int>
        {
        }

        [System.Serializable]
        public struct TabbedPage
        {
            public Button tab;
            public RectTransform page;
        }

        private void Start()
        {
            OpenTab(activeTab);

            for (int i = 0; i < pages.Length; i++)
            {
                // The copy gives each listener its own index. Capturing i directly would make
                // every tab open the final value of i.
                var j = i;
                pages[i].tab.onClick.AddListener(() => OpenTab(j));
            }
        }

        public void OpenTab(int index)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                // An index outside the array deactivates every page but still stores the index and
                // raises the event.
                if (i == index)
                {
                    pages[i].tab.image.color = activeColor;
                    pages[i].page.gameObject.SetActive(true);
                }
                else
                {
                    pages[i].tab.image.color = inactiveColor;
                    pages[i].page.gameObject.SetActive(false);
                }
            }

            activeTab = index;
            onTabChanged.Invoke(index);
        }
    }
}
