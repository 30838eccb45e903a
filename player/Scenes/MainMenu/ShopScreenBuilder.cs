// The MainMenu scene's shop: category tabs over the pages of a CanvasGroupSwitcher, each page's offers wired to the shop's handlers
// (their texts are the gem prices).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player.Scenes.MainMenu
{
    internal static class ShopScreenBuilder
    {
        public static ShopScreen Shop(GameObject canvas)
        {
            ShopScreen screen = Ui.Screen<ShopScreen>(canvas, "ShopScreen");
            GameObject go = screen.gameObject;
            // Every key begins with "Shop.Tab.", which is 9 characters long. The tabs are listed
            // in the same order as the pages below and the four colours in rightPanelColorMap.
            string[] tabs = { "Shop.Tab.Capsules", "Shop.Tab.Items", "Shop.Tab.Energy", "Shop.Tab.Gems" };
            for (int i = 0; i < tabs.Length; i++)
            {
                // The loop variable is copied into index so each lambda keeps its own value, and
                // tab i calls CategoryButtonClick(i). For example, "Shop.Tab.Energy" becomes a
                // button named "EnergyTab" that calls CategoryButtonClick(2).
                int index = i;
                Ui.Button(go, tabs[i].Substring(9) + "Tab", () => screen.CategoryButtonClick(index), tabs[i]);
            }
            // Pages holds the CanvasGroupSwitcher. Each call to Page below adds one child with a
            // CanvasGroup under it.
            CanvasGroupSwitcher pages = B.Child<CanvasGroupSwitcher>(go, "Pages");
            Page(pages, "CapsulesPage",
                ("CapsulePackSmall", "200", screen.CapsulePackSmallButtonAction),
                ("CapsulePackMedium", "500", screen.CapsulePackMediumButtonAction),
                ("CapsulePackBig", "1500", screen.CapsulePackBigButtonAction));
            Page(pages, "ItemsPage",
                ("Heal01Video", null, screen.ItemHeal01Video),
                ("Heal01", "100", screen.ItemHeal01Purchase),
                ("Heal05", "300", screen.ItemHeal05Purchase),
                ("Heal10", "500", screen.ItemHeal10Purchase),
                ("Revive01Video", null, screen.ItemRevive01Video),
                ("Revive01", "100", screen.ItemRevive01Purchase),
                ("Revive05", "300", screen.ItemRevive05Purchase),
                ("Revive10", "500", screen.ItetRevive10Purchase));
            Page(pages, "EnergyPage",
                ("EnergyPackSmall", null, screen.EnergyPackSmallButtonAction),
                ("EnergyPackMedium", "150", screen.EnergyPackMediumButtonAction),
                ("EnergyPackBig", "250", screen.EnergyPackBigButtonAction));
            Page(pages, "GemsPage",
                ("GemsTiny", null, screen.GemsTinyButtonAction),
                ("GemsFew", null, screen.GemsFewAction),
                ("GemsMedium", null, screen.GemsMediumAction),
                ("GemsMany", null, screen.GemsManyAction),
                ("NoAds", null, screen.NoAdsButtonAction),
                ("Restore", null, screen.RestoreButtonAction));
            Ui.Button(go, "BackButton", screen.BackButtonAction, "UI.Button.Back");
            B.Set(screen,
                ("canvasGroupSwitcher", pages),
                ("rightPanelColorMap", new[] { new Color(0.9f, 0.4f, 0.2f), new Color(0.3f, 0.8f, 0.3f), new Color(1f, 0.8f, 0.2f), new Color(0.3f, 0.5f, 1f) }),
                ("rightPanelBackground", B.Child<Image>(go, "RightPanel")));
            return screen;
        }

        /// <summary>
        /// For each offer, Page makes a button under the page and attaches the handler. The buttons
        /// are given no key, so they have no localized label.
        /// </summary>
        private static void Page(CanvasGroupSwitcher pages, string name, params (string name, string price, UnityAction onClick)[] offers)
        {
            GameObject page = B.Child<CanvasGroup>(pages.gameObject, name).gameObject;
            foreach (var offer in offers)
            {
                Button button = Ui.Button(page, offer.name, offer.onClick);
                // A price text is added only when the price is not null. It is a child of the
                // button named after the offer plus "Price"; for example, "Heal05" gets a child
                // "Heal05Price" that reads "300".
                if (offer.price != null) Ui.Text(button.gameObject, offer.name + "Price", offer.price);
            }
        }
    }
}
