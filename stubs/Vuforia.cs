// Stand-in for the Vuforia AR SDK (Vuforia): the tracker knows its data sets and which are active;
// there is no camera and nothing is tracked. Not the SDK.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    /// <summary>Hands out the object tracker, made on first request.</summary>
    public class TrackerManager
    {
        private ObjectTracker _objectTracker;

        public static TrackerManager Instance { get; internal set; } = new TrackerManager();

        public T GetTracker<T>() where T : ObjectTracker => (T)(_objectTracker ??= new ObjectTracker());
    }

    /// <summary>
    /// Its data sets are the X.xml files with an X.dat beside them in the persistent-data folder,
    /// all active at first.
    /// </summary>
    public class ObjectTracker
    {
        private readonly List<DataSet> _dataSets;
        private readonly HashSet<DataSet> _activeDataSets;

        internal ObjectTracker()
        {
            _dataSets = Directory.GetFiles(Application.persistentDataPath, "*.xml")
                .Where(xml => File.Exists(Path.ChangeExtension(xml, ".dat")))
                .Select(_ => new DataSet())
                .ToList();
            _activeDataSets = new HashSet<DataSet>(_dataSets);
        }

        public IEnumerable<DataSet> GetDataSets() => _dataSets;

        public IEnumerable<DataSet> GetActiveDataSets() => _activeDataSets;

        public bool ActivateDataSet(DataSet dataSet) => _activeDataSets.Add(dataSet);

        public bool DeactivateDataSet(DataSet dataSet) => _activeDataSets.Remove(dataSet);
    }

    /// <summary>One loaded data set.</summary>
    public class DataSet
    {
    }

    /// <summary>Whether the camera image is drawn behind the scene; on at start.</summary>
    public class VideoBackgroundManager
    {
        public static VideoBackgroundManager Instance { get; internal set; } = new VideoBackgroundManager();

        public bool VideoBackgroundEnabled { get; private set; } = true;

        public void SetVideoBackgroundEnabled(bool enabled) => VideoBackgroundEnabled = enabled;
    }
}
