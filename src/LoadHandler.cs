/*
 * Lists the save folders under a directory, newest first. Each folder's text is read from
 * meta.txt, falling back to save.txt and then to empty text. Folders whose text parses to a
 * non-default date come first, sorted from newest to oldest, and the rest follow in directory
 * order. GenerateLoads builds one UI entry per folder from that list, and GetMostRecentlySavedGame
 * returns the first folder's path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using System;

public class LoadHandler
{
    private static List<string[]> GetAllSaves(string path)
    {
        List<string[]> files = new List<string[]>();
        string[] unorderedFiles = Directory.GetDirectories(path);

        for (int i = 0; i < unorderedFiles.Length; i++)
        {
            string meta = "";
            try
            {
                meta = Utils.ReadFile(unorderedFiles[i] + "/meta.txt");
            }
            catch (Exception)
            {
                // Any failure reading meta.txt falls through to save.txt. If that also fails, the
                // folder is still listed with empty text.
                try
                {
                    meta = Utils.ReadFile(unorderedFiles[i] + "/save.txt");
                } 
                catch {
                    meta = "";
                }
            }
            files.Add(new string[] { unorderedFiles[i], meta});
        }

        List<string[]> savesWithDateTime = new List<string[]>();
        List<string[]> savesWithoutDateTime = new List<string[]>();
        
        // Split this up
        for (int i = 0; i < files.Count; i++)
        {
            // A default date or a parse exception sends the save to the undated group.
            try
            {
                // If it is parsed successfully > means date is valid
                if (Utils.GetDateTimeFromString(files[i][1]) != default(DateTime))
                {
                    savesWithDateTime.Add(files[i]);
                }
                else
                {
                    savesWithoutDateTime.Add(files[i]);
                }
            }
            catch (Exception)
            {
                savesWithoutDateTime.Add(files[i]);
            }
        }

        // Order the result
        savesWithDateTime = savesWithDateTime.OrderBy(save => Utils.GetDateTimeFromString(save[1])).ToList();
        // OrderBy sorts ascending, so Reverse puts the newest first. Undated saves are then
        // appended: dated d1 < d2 plus undated X gives [d2, d1, X].
        savesWithDateTime.Reverse();
        savesWithDateTime.AddRange(savesWithoutDateTime);

        return savesWithDateTime;
    }

    public static void GenerateLoads(Transform contentPanel, GameObject loadContainer, string path, Action<string> setSelected, bool uploadbutton)
    {
        List<string[]> files = LoadHandler.GetAllSaves(path);

        for (int i = 0; i < files.Count; i++)
        {
            GameObject newLoad = GameObject.Instantiate(loadContainer, contentPanel);
            newLoad.GetComponent<LoadContainerUI>().SetText(files[i][0], files[i][1], setSelected, uploadbutton); //Server upload = true, local = false
        }
    }
    public static string GetMostRecentlySavedGame(string path)
    {
        List<string[]> saves = LoadHandler.GetAllSaves(path);
        if (saves.Count > 0)
        {
            return saves[0][0];
        }
        // Returns an empty string when the directory has no subfolders.
        return "";
    }
}
