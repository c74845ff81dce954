/*
 * Init takes parameter strings, a uint bin and persistent data, and returns a bool.
 */
using System.Collections.Generic;
using BelroLix.Domain;

namespace UI.Models
{
    public interface IABSubject
    {
        bool Init(Dictionary<string, string> subjectParams, uint popBin, PersistentData persistentDb);
    }

}
