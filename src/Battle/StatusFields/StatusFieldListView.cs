/*
 * Shows one list entry per kind of status field. Fields are grouped by their name without the
 * clone suffix, with a count kept for each kind, so an entry lives while at least one field of
 * that kind remains. Init must be called before any fields are tracked, since it subscribes to the
 * fight manager.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Battle.StatusFields
{
public class StatusFieldListView : MonoBehaviour
{
    [SerializeField] PrefabPool viewPool;

    readonly Dictionary<string, StatusFieldView> views = new Dictionary<string, StatusFieldView>();
    readonly Dictionary<string, int> counts = new Dictionary<string, int>();

    public void Init()
    {
        FightManager.I.onStatusFieldAdded += OnFieldAdded;
        FightManager.I.onStatusFieldRemoved += OnFieldRemoved;
    }

    void OnDestroy()
    {
        if (FightManager.I == null)
            return;
        FightManager.I.onStatusFieldAdded -= OnFieldAdded;
        FightManager.I.onStatusFieldRemoved -= OnFieldRemoved;
    }

    void OnFieldAdded(StatusField statusField)
    {
        string baseName = BaseName(statusField);
        if (views.ContainsKey(baseName))
        {
            // Later fields of a known kind only raise the count, and the view keeps the data of
            // the first field.
            counts[baseName]++;
        }
        else
        {
            StatusFieldView view = viewPool.Spawn<StatusFieldView>();
            view.SetData(statusField);
            views[baseName] = view;
            counts[baseName] = 1;
        }
    }

    void OnFieldRemoved(StatusField statusField)
    {
        string baseName = BaseName(statusField);
        if (views.TryGetValue(baseName, out StatusFieldView view))
        {
            counts[baseName]--;
            if (counts[baseName] == 0)
            {
                viewPool.Despawn(view);
                views.Remove(baseName);
            }
        }
    }

    string BaseName(StatusField statusField)
    {
        // Cuts the name at the first "(Clone)", in any letter case, and trims it, so "Poison Field
        // (Clone)" gives "Poison Field".
        return statusField.name.Substring(0, statusField.name.IndexOf("(Clone)", StringComparison.InvariantCultureIgnoreCase)).Trim();
    }
}
}
