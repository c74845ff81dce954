/*
 * Picks a population bin for the configured A/B test, stores it, and builds the test's subject
 * objects for that bin. InitModel runs its work only once. It finds concrete IABSubject types that
 * carry ABSubjectNameAttribute across all loaded assemblies. It then reuses the bin stored under
 * the test name or rolls a new one. Finally it creates each configured subject whose name matches
 * a found type and keeps those whose Init succeeds. GetABTestSubject later hands out a kept
 * subject by type, and SendABAnalEvent reports the test name with the entries collected during
 * init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelroLix.Domain;
using BelroLix.Houston.Data;
using UnityEngine;

namespace UI.Models
{
    public class ABTestingModel
    {
        public ABTestingModel(PersistentData persistentData, DataContainer dataContainer, ABTesting abData)
        {
            m_PersistentData = persistentData;
        }

        public void InitModel(ABTesting abData)
        {
            // Later calls return at once, even when they pass different test data.
            if (!m_IsInitialized)
            {
                m_IsInitialized = true;
                if (abData.abTestingData.testState)
                {
                    m_ABTestName = abData.abTestingData.testName;
                    m_ABSubjectsForTest = new List<IABSubject>();

                    var interfaceType = typeof(IABSubject);
                    // ToDictionary throws if two types declare the same subject name.
                    Dictionary<string, Type> availableABSubjects = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(x => x.GetTypes())
                        .Where(x => interfaceType.IsAssignableFrom(x)
                                    && !x.IsInterface
                                    && !x.IsAbstract
                                    && x.GetCustomAttributes(typeof(ABSubjectNameAttribute), false).Length > 0)
                        .ToDictionary(k => ((ABSubjectNameAttribute[])k.GetCustomAttributes(typeof(ABSubjectNameAttribute), false))[0].subjectName, v => v);

                    // A result of -1, the fallback when the key is absent, means no bin has been
                    // assigned yet.
                    int storedBinVal = m_PersistentData.GetValue(abData.abTestingData.testName, -1);

                    if (storedBinVal < 0)
                    {
                        // Bins are read as percentage widths laid end to end. With bins 50, 30,
                        // 20, a roll of 65 misses 0–49, lands in 50–79 and picks bin 1. If the
                        // bins add up to less than 100, a high roll matches none and the bin stays
                        // -1.
                        int roll = UnityEngine.Random.Range(0, 100);
                        int intervalLow = 0;
                        for (int i = 0; i < abData.abTestingData.populationBins.Length; i++)
                        {
                            int intervalHigh = intervalLow + abData.abTestingData.populationBins[i];
                            if (roll >= intervalLow && roll < intervalHigh)
                            {
                                storedBinVal = i;
                                break;
                            }

                            intervalLow = intervalHigh;
                        }
                    }

                    // With no bin, nothing is saved or built, so a later init with a fresh store
                    // entry rolls again.
                    if (storedBinVal >= 0)
                    {
                        m_PersistentData.SetValue(abData.abTestingData.testName, storedBinVal);
                        foreach (ABTesting.HoustonABTestModelSubjects modelSub in abData.abTestingData.subjects)
                        {
                            Type subjectType = null;
                            if (availableABSubjects.TryGetValue(modelSub.subjectname, out subjectType))
                            {
                                var ab = Activator.CreateInstance(subjectType) as IABSubject;
                                // Each subject's parameter list is indexed by the bin, so it needs
                                // an entry for every bin index.
                                if (ab.Init(modelSub.subjectParams[storedBinVal], (uint)storedBinVal, m_PersistentData))
                                {
                                    m_ABSubjectsForTest.Add(ab);
                                    string analVal = "{PopBin:" + storedBinVal + ",Params:" + ab.ToString() + "}";
                                    // Dictionary.Add throws if two configured subjects share a
                                    // name and both initialize.
                                    m_AnalParams.Add(modelSub.subjectname, analVal);
                                }
                            }
                        }
                    }
                }
            }
        }

        public T GetABTestSubject<T>() where T : class, IABSubject
        {
            // Returns the first kept subject assignable to T, or null when none matches or the
            // test was off.
            T ret = null;
            if (m_ABSubjectsForTest != null)
            {
                for (int i = 0; i < m_ABSubjectsForTest.Count; i++)
                {
                    if ((m_ABSubjectsForTest[i] as T) != null)
                    {
                        ret = m_ABSubjectsForTest[i] as T;
                        break;
                    }
                }
            }

            return ret;
        }

        public void SendABAnalEvent()
        {
            Analytics.ABTestEvent(m_ABTestName, m_AnalParams);
        }

        private PersistentData m_PersistentData;
        private Dictionary<string, string> m_AnalParams = new Dictionary<string, string>();
        private List<IABSubject> m_ABSubjectsForTest;
        private string m_ABTestName = string.Empty;
        private bool m_IsInitialized;
    }
}
