/*
 * Specializes the appearance map for ClassificationType keys and lets markup fill it through an
 * observable collection of initialization entries, declared as the content property. Each add,
 * remove, replace or reset on that collection becomes an AddMapEntry, RemoveMapEntry or RemoveAll
 * call. Along the way, the entry's Classification is converted with
 * ClassificationType.FromClassification, and entries for which that conversion yields null are
 * skipped. An index from each ClassificationType's Key string to the type is built on demand and
 * dropped whenever the mappings change, so later lookups rebuild it from current contents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;
using Infragistics.Documents;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A map that is used to convert <see cref="ClassificationType"/> instances to <see cref="TextDocumentAppearance"/>.
    /// </summary>
    /// <suggestedreading />
    [ContentProperty("MapInitializationEntries")]
    public class ClassificationAppearanceMap : AppearanceMap<ClassificationType>
    {
        #region Private Members

        /// <summary>
        /// A null value means the index must be rebuilt on the next GetClassificationType call.
        /// </summary>
        private Dictionary<String, ClassificationType> _keyToClassificationTypeMap;
        private MapInitializationEntries _mapInitializationEntries;
        #endregion //Private Members	
        
        #region Constructor

        /// <summary>
        /// Inialize a new <see cref="ClassificationAppearanceMap"/>.
        /// </summary>
        public ClassificationAppearanceMap()
          : base()
        {
            
        }
        #endregion //Constructor	
        
        #region Properties

        #region Public

        #region MapInitializationEntries

		/// <summary>
		/// Used by the syntax editor to initialize instance of this class in markup.
		/// </summary>
        [Browsable(false)]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public MapInitializationEntries MapInitializationEntries
        {
        	get
        	{
        		if (_mapInitializationEntries == null)
        		{
					// The collection and both of its hooks are created on first read, so
					// collection edits reach the map only after something has accessed this
					// property.
					_mapInitializationEntries = new MapInitializationEntries(_mapEntries_ClearingItems);
					_mapInitializationEntries.CollectionChanged += _mapEntries_CollectionChanged;
				}
				return _mapInitializationEntries;
        	}
        }
        #endregion //MapInitializationEntries
        #endregion //Public	
    
        #region Internal

        #region None


        #endregion //None
    
        #endregion //Internal	
    
        #region Private

        #region None


        #endregion //None
    
        #endregion //Private			

        #endregion //Properties	
    
        #region Methods

        #region Public

        #region None


        #endregion //None
    
        #endregion //Public	
    
        #region Protected

        #region OnMappingsChanged
        /// <summary>
        /// Called after the map contents have changed.
        /// </summary>
        protected override void OnMappingsChanged(EventArgs args)
        {
            base.OnMappingsChanged(args);

            // Drops the key index so the next lookup rebuilds it from the updated map.
            this._keyToClassificationTypeMap = null;
        }
        #endregion //OnMappingsChanged	
    
        #endregion //Protected	
    
        #region Internal

        #region GetClassificationType

        /// <summary>
        /// Searches only this map's own keys, because the index is built from base.Map; keys held
        /// only by DefaultMap are not found.
        /// </summary>
        internal ClassificationType GetClassificationType(string key)
        {
            this.VerifyNameToClassificationTypeMap();

            ClassificationType classificationType;

            // When the key is absent, TryGetValue leaves classificationType at its default, so the
            // method returns null. A null key makes Dictionary.TryGetValue throw
            // ArgumentNullException.
            this._keyToClassificationTypeMap.TryGetValue(key, out classificationType);

            return classificationType;
        }

        #endregion //GetClassificationType
    
        #endregion //Internal	
    	    
        #region Private

        #region _mapEntries_ClearingItems
        /// <summary>
        /// Called by MapInitializationEntries.ClearItems before its base clear.
        /// ObservableCollection then raises a Reset event, which also calls RemoveAll, so
        /// MappingsChanged fires twice for a single Clear.
        /// </summary>
        private void _mapEntries_ClearingItems()
        {
			this.RemoveAll();
        }
        #endregion //_mapEntries_ClearingItems

        #region _mapEntries_CollectionChanged

        private void _mapEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                {
                    this.RemoveAll();
                    break;
                }
                case NotifyCollectionChangedAction.Add:
                {
                    // Only the first new item is handled; ObservableCollection raises one Add
                    // event per inserted item, so this covers Add and Insert.
                    if (e.NewItems.Count > 0)
                    {
                        ClassificationAppearanceMapInitializationEntry entry = e.NewItems[0] as ClassificationAppearanceMapInitializationEntry;
                        ClassificationType classificationType = ClassificationType.FromClassification(entry.Classification);
                        if (null != classificationType)
                        {
                            // Passes replace as true, so when two entries name the same
                            // classification, the one added later wins.
                            this.AddMapEntry(classificationType, entry.Appearance, true);
                        }
                    }
                    break;
                }
                case NotifyCollectionChangedAction.Remove:
                {
                    if (e.OldItems.Count > 0)
                    {
                        // Removes the mapping for this classification even if another entry still
                        // in the collection names the same classification.
                        ClassificationType classificationType = ClassificationType.FromClassification((e.OldItems[0] as ClassificationAppearanceMapInitializationEntry).Classification);
                        if (null != classificationType)
                        {
                            this.RemoveMapEntry(classificationType);
                        }
                    }
                    break;
                }
                case NotifyCollectionChangedAction.Replace:
                {
                    // New items are processed only when OldItems is non-empty. The old mapping is
                    // removed before the new one is added, so if both resolve to the same type,
                    // the result is the new appearance and MappingsChanged is raised twice.
                    if (e.OldItems.Count > 0)
                    {
                        ClassificationAppearanceMapInitializationEntry entry = e.OldItems[0] as ClassificationAppearanceMapInitializationEntry;
                        ClassificationType classificationType = ClassificationType.FromClassification(entry.Classification);
                        if (null != classificationType)
                        {
                            this.RemoveMapEntry(classificationType);
                        }

                        if (e.NewItems.Count > 0)
                        {                       
                            ClassificationAppearanceMapInitializationEntry newEntry = e.NewItems[0] as ClassificationAppearanceMapInitializationEntry;
                            ClassificationType newClassificationType = ClassificationType.FromClassification(newEntry.Classification);
                            if (null != newClassificationType)
                            {
                                this.AddMapEntry(newClassificationType, newEntry.Appearance, true);
                            }
                        }
                    }
                    break;
                }
            }
        }
        #endregion //_mapEntries_CollectionChanged

        #region VerifyNameToClassificationTypeMap

        private void VerifyNameToClassificationTypeMap()
        {
            if (this._keyToClassificationTypeMap != null)
                return;

            // Sized to the current map count. If two types share a Key, the indexer assignment
            // keeps the last one enumerated instead of throwing.
            this._keyToClassificationTypeMap = new Dictionary<string, ClassificationType>(base.Map.Count);

            foreach (ClassificationType classificationType in base.Map.Keys)
            {
                this._keyToClassificationTypeMap[classificationType.Key] = classificationType;
            }

        }
        #endregion //VerifyNameToClassificationTypeMap

        #endregion //Private	
    
        #endregion //Methods	
    }

    /// <summary>
    /// Markup item pairing a Classification with its appearance; it turns into a map entry when
    /// added to MapInitializationEntries.
    /// </summary>
    public class ClassificationAppearanceMapInitializationEntry
    {
        public ClassificationAppearanceMapInitializationEntry()
        {
        }

		  public TextDocumentAppearance Appearance { get; set; }

		  public Classification Classification { get; set; }

    }

    /// <summary>
    /// This is an ObservableCollection where it will clear out the map table when its clear action is called.
    /// </summary>
    public class MapInitializationEntries : ObservableCollection<ClassificationAppearanceMapInitializationEntry>
    {
        /// <summary>
        /// Run before the items are cleared; when it is null, clearing only performs the base
        /// behavior.
        /// </summary>
        private Action _clearingItemsAction;

        internal MapInitializationEntries(Action clearingItemsAction)
        {
            _clearingItemsAction = clearingItemsAction;
        }

        /// <summary>
        /// The callback runs before base.ClearItems, so the map is emptied first; the base then
        /// raises the Reset notification.
        /// </summary>
        protected override void ClearItems()
        {
            if (_clearingItemsAction != null)
            {
                _clearingItemsAction();
            }
            base.ClearItems();
        }
    }
}
