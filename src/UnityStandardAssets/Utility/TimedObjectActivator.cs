/*
 * Runs a list of timed actions set up in the Inspector, dispatching each entry once by its action
 * type when the component wakes. Activate, Deactivate and ReloadLevel each start a coroutine that
 * waits the entry's delay in seconds and then acts. Destroy hands the delay straight to Unity's
 * delayed Destroy instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandardAssets.Utility
{
    public class TimedObjectActivator : MonoBehaviour
    {
        public enum Action
        {
            Activate,
            Deactivate,
            Destroy,
            ReloadLevel,
            Call,
        }

        [Serializable]
        public class Entry
        {
            public GameObject target;
            public Action action;
            public float delay;
        }

        [Serializable]
        public class Entries
        {
            public Entry[] entries;
        }

        public Entries entries = new Entries();

        /// <summary>
        /// Awake runs once per component instance, so each entry fires at most once; the coroutines
        /// live on this component and stop if its GameObject is deactivated or destroyed before the
        /// delay ends.
        /// </summary>
        private void Awake()
        {
            foreach (var entry in entries.entries)
            {
                switch (entry.action)
                {
                    case Action.Activate:
                        StartCoroutine(Activate(entry));
                        break;
                    case Action.Deactivate:
                        StartCoroutine(Deactivate(entry));
                        break;
                    case Action.Destroy:
                        Destroy(entry.target, entry.delay);
                        break;
                    case Action.ReloadLevel:
                        StartCoroutine(ReloadLevel(entry));
                        break;
                }
            }
        }

        private IEnumerator Activate(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            entry.target.SetActive(true);
        }

        private IEnumerator Deactivate(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            entry.target.SetActive(false);
        }

        private IEnumerator ReloadLevel(Entry entry)
        {
            yield return new WaitForSeconds(entry.delay);
            // GetSceneAt(0) is the first loaded scene, so with scenes loaded additively only that
            // one is reloaded, and LoadScene's default single mode unloads the rest.
            SceneManager.LoadScene(SceneManager.GetSceneAt(0).path);
        }
    }
}
