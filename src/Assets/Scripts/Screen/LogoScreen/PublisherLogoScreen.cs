/*
 * Shows publisher logo textures one after another, then hands over to the base logo screen's
 * finish. Start fills a queue with the logos and calls Finish to show the first one. Each later
 * Finish call shows the next logo and restarts the end timer. Once the queue is empty, the base
 * Finish runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Логотипы издателей
/// </summary>
public class PublisherLogoScreen : LogoScreen
{
    /// <summary>
    /// Список логотипов
    /// </summary>
    private Queue<Texture> m_logoTextures = new Queue<Texture>();

    /// <summary>
    /// Старт
    /// </summary>
    public override void Start()
    {
        base.Start();

        PrepareLogoInfo();

        // With an empty queue this goes straight to the base Finish, so no publisher logo is
        // shown.
        Finish();
    }

    /// <summary>
    /// Конец анимации логотипа
    /// </summary>
    protected override void Finish(MouseResponder mrsp = null)
    {
        if (m_finishing)
        {
            return;
        }

        if (m_logoTextures.Count > 0)
        {
            m_logo.texture = m_logoTextures.Dequeue();

            // The first logo creates the end timer. Later logos reuse it by resetting its time to
            // fire to m_duration, so each logo gets the full duration.
            if (m_endTimer == null)
            {
                InitTimer();
            }
            else
            {
                m_endTimer.timeToFire = m_duration;
            }
        }
        else
        {
            base.Finish(mrsp);
        }
    }

    private void PrepareLogoInfo()
    {
        if (App.PUBLISHER == App.Publisher.Dordero)
        {
            Texture2D dordero = Resources.Load("logo/dordero_logo") as Texture2D;
            m_logoTextures.Enqueue(dordero);
        }
        else
        {
            
            // In the editor, files come from a build folder under the working directory (build_CE
            // for the collector's edition). In a player, they come from the folder above
            // Application.dataPath.
            string root = Application.isEditor ?
                Path.Combine(Directory.GetCurrentDirectory(), "build" + (App.COLLECTORS_EDITION ? "_CE" : string.Empty)) :
                Application.dataPath + "/..";

            var iniPath = root + "/splash.ini";
            if (File.Exists(iniPath))
            {
                var iniTable = new StringTable();
                try
                {
                    iniTable.Load(iniPath);
                }
                catch (System.Exception e)
                {
                    // The parse error is logged but not rethrown, so any keys the table did load
                    // are still used.
                    Debug.LogError("error parsing splash.ini");
                    Debug.LogError(e);
                }
                

                foreach (string key in iniTable.keys)
                {
                    // IndexOf equal to 0 means the key starts with "logo", as in logo1. Its value
                    // is a path relative to root, and files that don't exist are skipped.
                    if (key.IndexOf("logo") == 0)
                    {
                        string path = iniTable[key];
                        string fullpath = Path.Combine(root, path);
                        if (File.Exists(fullpath))
                        {
                            // LoadImage resizes the texture to the decoded image, so the screen
                            // size here is only initial.
                            Texture2D tex = new Texture2D(App.ScreenWidth, App.ScreenHeight);
                            FileStream fileStream = File.Open(fullpath, FileMode.Open, FileAccess.Read);
                            BinaryReader reader = new BinaryReader(fileStream);
                            tex.LoadImage(reader.ReadBytes((int)fileStream.Length));
                            m_logoTextures.Enqueue(tex);
                            reader.Close();
                            fileStream.Close();
                        }
                    }
                }
            }
        }
    }

}
