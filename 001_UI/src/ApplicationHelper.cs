/*
 * Gives other code one static call that quits the running application.
 */
using UnityEngine;

public static class ApplicationHelper
{
    public static void Quit() => Application.Quit();
}
