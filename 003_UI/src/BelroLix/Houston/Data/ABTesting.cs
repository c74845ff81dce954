/*
 * Holds the A/B test settings decoded from a JSON string. Until a valid string arrives it keeps a
 * default model with no active test, the name NONE and no subjects.
 */
using System;
using JsonFx.Json;
using System.Collections.Generic;



namespace BelroLix.Houston.Data
{
    #region Houston AB Testing Decode objects

    public class ABTesting
    {
        HoustonABTestModel m_ABTestingData;
        public ABTesting()
        {
            m_ABTestingData = new HoustonABTestModel();
        }

        public HoustonABTestModel abTestingData { get { return m_ABTestingData; } }

        /// <summary>
        /// Null leaves the current model untouched, and JSON that fails to decode replaces it with
        /// a fresh default. Each successful call swaps in a new object, so references taken earlier
        /// from abTestingData still point to the old data.
        /// </summary>
        public void Init(string json)
        {
            if (json != null)
            {
                try
                {
                    JsonReader reader = new JsonReader(json, new JsonReaderSettings());
                    m_ABTestingData = reader.Deserialize<HoustonABTestModel>();
                }
                catch (Exception e)
                {
                    m_ABTestingData = new HoustonABTestModel();
                }
            }
        }

        public class HoustonABTestModel
        {
            public HoustonABTestModel()
            {
                testState = false;
                testName = "NONE";
                subjects = new List<HoustonABTestModelSubjects>();
            }

            public string testName;
            public bool testState;
            /// <summary>
            /// Not set by the constructor, so it stays null unless the JSON supplies it.
            /// </summary>
            public int[] populationBins;
            public List<HoustonABTestModelSubjects> subjects;

        }

        public class HoustonABTestModelSubjects
        {
            public string subjectname;
            public List<Dictionary<string, string>> subjectParams;
        }
    }

    #endregion
}
