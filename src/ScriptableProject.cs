/*
 * An editor-created asset holding a project's group, name, description, admin range, follow-on
 * projects and toggled object names.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Project", menuName = "Admin Project/New Project", order = 1)]
public class ScriptableProject : ScriptableObject
{
    public Enums.ProjectGroup projectType;
    public string projectName;
    [TextArea(15, 20)]
    public string projectDescription = "";
    [Space(10)]
    public int minAdmins;
    public int maxAdmins;
    public ScriptableProject[] nextProjects;
	[Space(10)]
	public string[] toggledObjects;
}
