/*
 * Routes each input query to the controller configured for that action, falling back to the
 * controller stored under InputActions.DEFAULT when the action has no entry of its own. At
 * construction the configuration is copied into a dictionary keyed by the action's int value. A
 * filter built with the parameterless constructor has no configuration, so every query on it
 * throws.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class InputFilter : IController {
    private Dictionary<int, IController> configuration;

	public InputFilter () { }

	public InputFilter(Dictionary<InputActions, IController> configuration) {
		this.configuration = 
			configuration
			.ToDictionary(
					kvp => (int)kvp.Key, kvp => kvp.Value
					);
	}
	
	public bool GetButton(InputActions index) {
		IController controller = GetRelevantController(index);
		return controller.GetButton(index);
	}
	
	public Vector3 GetStick(InputActions index) {
		IController controller = GetRelevantController(index);
		return controller.GetStick(index);
	}
	
	private IController GetRelevantController(InputActions index) {
		int key = (int)index;

		if (configuration == null)
		{
			throw new InvalidOperationException ("The filter needs to be configured before use.");
		}

		IController controller;

		// The DEFAULT entry is tried only when the action's own key is missing; the tables built
		// in InputManager have no DEFAULT entry, so an unlisted action throws there.
		if (!configuration.TryGetValue (key, out controller) &&
		    !configuration.TryGetValue ((int)InputActions.DEFAULT, out controller))
		{
			throw new InvalidOperationException (
				"No controller configured for this action. Add routing in InputManager" + index
			);
		}

		return controller;
	}
}
