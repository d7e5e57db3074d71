/*
 * Contract for selectable items: normal or highlighted state, selection, a parent ButtonGroup
 * link, select sound, and access to their object, button and value.
 */
using UnityEngine;

public interface SelectableInterface
{
	void SetNormalstate();
	void SetHighlighted();
	void SetParentButtonGroup(ButtonGroup button_group);
	void SetAutoControl();
	void Select();
	void SetSelectSEEnabled(bool is_enabled);
	void SetFirstSelectFlag();
	bool GetFirstSelectFlag();
	GameObject GetObject();
	MyButton GetButtonObject();
	float GetValue();
}
