using System.Collections.Generic;

/// <summary>
/// The tutorial panels laid on the pitch: they register as they wake, are shown or hidden
/// together, and are stepped with the simulation.
/// </summary>
public class OnPitchTutorial {
	static OnPitchTutorial instance;
	public static OnPitchTutorial _ { get { return instance ?? (instance = new OnPitchTutorial()); } }

	readonly List<TutorialPanel> panels = new List<TutorialPanel>();

	public void RegisterPanel(TutorialPanel panel) {
		if (!panels.Contains(panel)) panels.Add(panel);
	}

	/// <summary>Forgets the panels of scenes that are gone.</summary>
	public void Initialise() {
		panels.RemoveAll(p => p == null);
	}

	public void ShowPanels(bool show) {
		foreach (var p in panels)
			if (p != null) p.gameObject.SetActive(show);
	}

	public void StepUpdateAll() {
		foreach (var p in panels.ToArray())
			if (p != null) p.StepUpdate();
	}
}
