/*
 * Adds a Starting Items button to the game's title menu; the button switches the menu to the
 * plug-in's screen and opens it. GetObjectsFromScene must run first, because CreateMenuButton adds
 * nothing while mainMenu is null.
 */
using RoR2.UI.MainMenu;
using UnityEngine;

namespace FenveRia.EarnStartingItems
{
    public class UIVanilla : MonoBehaviour
    {
        public MainMenuController menuController;
        public BaseMainMenuScreen mainMenu;

        public void GetObjectsFromScene()
        {
            menuController = FindObjectOfType<MainMenuController>();
            // Reset first so that a scene without a MainMenuController leaves no earlier screen
            // behind.
            mainMenu = null;
            if (menuController != null)
            {
                mainMenu = menuController.titleMenuScreen;
            }
        }

        public void CreateMenuButton()
        {
            if (mainMenu != null)
            {
                Util.util.CreateButton(mainMenu.transform, "Starting Items", () =>
                {
                    EarnStartingItems.earnStartingItems.SetMenuStartingItems();
                    EarnStartingItems.earnStartingItems.OpenStartingItems();
                });
            }
        }
    }
}
