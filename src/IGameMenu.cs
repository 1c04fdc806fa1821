/*
 * Base for menus that hand control to one another; SwitchMenu exits this menu before activating
 * the next one and calling its OnEnter.
 */
using UnityEngine;

public abstract class IGameMenu : MonoBehaviour
{
    public abstract void OnEnter();
    public abstract void OnExit();

    public void SwitchMenu(IGameMenu newMenu)
    {
        OnExit();
        newMenu.gameObject.SetActive(true);
        newMenu.OnEnter();
    }
}
