// The tutorial screen of the menu scene: the list of tutorials (a row each, made by the screen's
// code from a prefab), the free practice below it, and on the right the selected tutorial's panel
// (its animation, its text, and the buttons that mark it read and start its exercise). Art that is
// missing is blank.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class Scenes
    {
        static void AddTutorialScreen(MenuScreenManager menus)
        {
            var screen = Screen<TutorialScreen>(menus, "Tutorial");

            // The list down the left; the code fills it, a row per tutorial in the database's order.
            screen.exercisesList = (RectTransform)UI(screen.gameObject, "Exercises", -300, 320).transform;
            Layout(screen.exercisesList.gameObject, 1, 0f, 36f);
            screen.tutorialPrefab = TutorialItemPrefab();

            // Below the list: a practice match without an exercise.
            var free = UI(screen.gameObject, "FreePractice", -300, -310).AddComponent<ExtendedButton>();
            free.label = Label(free.gameObject, "Label", 0, 0, "TutorialFreePractice").textComponent;
            free.onClick.AddListener(screen.StartFreePractice);

            screen.rightPanel = TutorialPanel(screen, 250, 0);
        }

        /// The selected tutorial's panel, a window the cursor enters from the list (submit on a row,
        /// or a push to the right): the animation on top, the text, and the two buttons under it.
        /// Back in the window returns to the row.
        static TutorialDescription TutorialPanel(TutorialScreen screen, float x, float y)
        {
            var go = UI(screen.gameObject, "Description", x, y);
            var panel = go.AddComponent<TutorialDescription>();
            panel.allowed = InputSource.Player1 | InputSource.Player2;
            panel.overrideBackButton = true;
            panel.panel = UI(go, "Panel", 0, 200, typeof(Image)).AddComponent<AnimatedImage>();
            panel.description = Label(go, "Description", 0, 0, string.Empty);

            panel.readButton = UI(go, "Read", -120, -250).AddComponent<ExtendedButton>();
            panel.readButton.label = Label(panel.readButton.gameObject, "Label", 0, 0, "TutorialMarkRead").textComponent;
            panel.readButton.onClick.AddListener(screen.MarkExerciseRead);
            panel.exerciseButton = UI(go, "Exercise", 120, -250).AddComponent<ExtendedButton>();
            panel.exerciseButton.label = Label(panel.exerciseButton.gameObject, "Label", 0, 0, "TutorialStartExercise").textComponent;
            panel.exerciseButton.onClick.AddListener(screen.StartExercise);
            return panel;
        }

        /// A row of the list: the tutorial's name and its progress, each on a background; the row
        /// the cursor is on is highlighted.
        static TutorialItem TutorialItemPrefab()
        {
            var go = PrefabUI("TutorialItem", typeof(KOCursorTarget));
            go.GetComponent<KOCursorTarget>().allowed = InputSource.Player1 | InputSource.Player2;
            var item = go.AddComponent<TutorialItem>();
            var name = UI(go, "Name", -60, 0, typeof(Image));
            item.nameBackground = name.GetComponent<Image>();
            item.nameLabel = Label(name, "Label", 0, 0, string.Empty);
            var progress = UI(go, "Progress", 150, 0, typeof(Image));
            item.progressBackground = progress.GetComponent<Image>();
            item.progressLabel = Label(progress, "Label", 0, 0, string.Empty);
            item.nameBGSelectedColor = item.progressBGSelectedColor = new Color(1f, 0.8f, 0f);
            return Prefab(go).GetComponent<TutorialItem>();
        }
    }
}
