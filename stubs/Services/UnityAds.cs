// Stand-in for the Unity Ads plugin (UnityEngine.Advertisements): no ad network; every placement is
// ready once initialised and every shown ad reports Finished (a test may set the next result).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// How a shown advert ended, reported through <see cref="ShowOptions.resultCallback"/>.
    /// </summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    /// <summary>
    /// Options for <see cref="Advertisement.Show(string, ShowOptions)"/>.
    /// </summary>
    public class ShowOptions
    {
        /// <summary>
        /// Called once with the result of the shown advert.
        /// </summary>
        public Action<ShowResult> resultCallback;
    }

    /// <summary>
    /// A named group of key/value settings handed to the ad service (e.g. "gdpr").
    /// </summary>
    public class MetaData
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The group these settings belong to.
        /// </summary>
        public string category { get; private set; }

        /// <summary>
        /// Creates an empty settings group.
        /// </summary>
        public MetaData(string category)
        {
            this.category = category;
        }

        /// <summary>
        /// Sets one value, replacing any earlier one under the same key.
        /// </summary>
        public void Set(string key, object value)
        {
            values[key] = value;
        }

        /// <summary>
        /// The settings as "key=value" pairs, for the log.
        /// </summary>
        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            return category + " {" + string.Join(", ", pairs) + "}";
        }
    }

    /// <summary>
    /// The ad service: initialise once, then show adverts by placement name.
    /// </summary>
    public static class Advertisement
    {
        /// <summary>
        /// True once <see cref="Initialize(string, bool)"/> has been called.
        /// </summary>
        public static bool isInitialized { get; private set; }

        /// <summary>
        /// When set (by a test), the result the next shown advert reports instead; cleared by that show.
        /// </summary>
        public static ShowResult? nextResult;

        /// <summary>
        /// Starts the service for a game ID; every placement is ready from then on.
        /// </summary>
        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Advertisement.Initialize(" + gameId + ", testMode=" + testMode + ")");
            isInitialized = true;
        }

        /// <summary>
        /// True when an advert can be shown for the placement: after initialisation.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        /// <summary>
        /// Shows an advert for the placement and reports the result through the options'
        /// callback: Finished when initialised, Failed otherwise, unless <see cref="nextResult"/> is set.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult ?? (isInitialized ? ShowResult.Finished : ShowResult.Failed);
            nextResult = null;
            Debug.Log("Advertisement.Show(" + placementId + ") -> " + result);
            options.resultCallback(result);
        }

        /// <summary>
        /// Hands a settings group to the service; the stand-in logs it.
        /// </summary>
        public static void SetMetaData(MetaData metaData)
        {
            Debug.Log("Advertisement.SetMetaData(" + metaData + ")");
        }
    }
}
