/*
 * Maps keys of a reference type to TextDocumentAppearance objects in a dictionary created on first
 * use, with an optional fallback map that is consulted when a lookup misses. Adding, replacing and
 * removing raise MappingsChanged only when the dictionary actually changes. RemoveAll raises it
 * even when the map was already empty. All notifications go through the virtual OnMappingsChanged,
 * which subclasses can extend. Ambient property changes are passed on to every appearance stored
 * in this map, but not to entries reached only through DefaultMap.
 */
using System;
using System.Collections.Generic;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A map used to convert a certain data type to a <see cref="TextDocumentAppearance"/>.
    /// </summary>
    /// <suggestedreading />
    public abstract class AppearanceMap<T> where T : class
    {
        #region Private Members

        private XamSyntaxEditor                         _syntaxEditor;
        /// <summary>
        /// Stays null until the Map getter first reads it.
        /// </summary>
        private Dictionary<T, TextDocumentAppearance>   _map;

        #endregion //Private Members	
        
        #region Constructor

        /// <summary>
        /// Initializes a new <see cref="AppearanceMap{T}"/>
        /// </summary>
        public AppearanceMap()
        {
            
        }
        #endregion //Constructor	

        #region Properties

        #region Public

        #region None
        #endregion //None
        
        #endregion //Public	
    
        #region Internal

        #region DefaultMap

        /// <summary>
        /// Fallback used by GetAppearance only when this map lacks the key. The lookup goes one
        /// level deep: it reads DefaultMap.Map directly, so the fallback's own DefaultMap is never
        /// consulted.
        /// </summary>
        internal AppearanceMap<T> DefaultMap
        {
            get;
            set;
        }
        #endregion //DefaultMap

        #region SyntaxEditor
        internal XamSyntaxEditor SyntaxEditor
        {
            get
            {
                return _syntaxEditor;
            }
            set
            {
                _syntaxEditor = value;
            }
        }
        #endregion //SyntaxEditor	
    
        #endregion //Internal	
    
        #region Protected

        #region Map

        protected Dictionary<T, TextDocumentAppearance> Map
        {
            get
            {
                // Created on first access with a starting capacity of 15; the dictionary grows
                // beyond that as needed.
                if ( null == _map )
                    _map = new Dictionary<T, TextDocumentAppearance>( 15 );

                return _map;
            }
        }

        #endregion //Map
    
        #endregion //Protected	
    
        #region Private

        #region None


        #endregion //None
    
        #endregion //Private			
    
        #region Event

        #region MappingsChanged
        /// <summary>
        /// Event that is triggered when a new entry has been added or when an entry has been removed.
        /// </summary>
        public event EventHandler<EventArgs> MappingsChanged;
        #endregion //MappingsChanged
    
        #endregion //Event

        #endregion //Properties	
    
        #region Methods

        #region Public
        
        #region AddMapEntry

        /// <summary>
        /// Adds an entry to the map
        /// </summary>
        public void AddMapEntry(T key, TextDocumentAppearance appearance, bool replaceIfAlreadyExists = false)
        {
            Infragistics.CoreUtilities.ValidateNotNull(key, "key");
            Infragistics.CoreUtilities.ValidateNotNull(appearance, "appearance");

            // For a duplicate key with replaceIfAlreadyExists false, the call does nothing and
            // raises no event. For example, adding key K twice with the default keeps the first
            // appearance. With true, the stored value is overwritten and MappingsChanged fires.
            if(this.Map.ContainsKey(key))
            {
                if(replaceIfAlreadyExists)
                {
                    this.Map[key] = appearance;
                    OnMappingsChanged(EventArgs.Empty);
                }
                return;
            }

            // New keys always raise MappingsChanged after insertion.
            this.Map.Add(key, appearance);
            OnMappingsChanged(EventArgs.Empty);
        }

        #endregion //AddMapEntry
        
        #region GetAppearance

        /// <summary>
        /// Returns the <see cref="TextDocumentAppearance"/>  corresponding to the specified key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TextDocumentAppearance GetAppearance(T key)
        {
            Infragistics.CoreUtilities.ValidateNotNull(key, "key");

            // This map's own entries take precedence over DefaultMap entries for the same key.
            // Null is returned when neither map holds the key.
            if(this.Map.ContainsKey(key))
                return this.Map[key];

            if(null != this.DefaultMap && this.DefaultMap.Map.ContainsKey(key))
            {
                return this.DefaultMap.Map[key];
            }

            return null;
        }

        #endregion //GetAppearance

        #region RemoveMapEntry

        /// <summary>
        /// Removes an entry to the map
        /// </summary>
        public void RemoveMapEntry(T key)
        {
            Infragistics.CoreUtilities.ValidateNotNull(key, "key");

            // Removing a key that is not present is a no-op and raises no event.
            if (this.Map.ContainsKey(key))
            {
                this.Map.Remove(key);
                OnMappingsChanged(EventArgs.Empty);
            }
        }

        #endregion //RemoveMapEntry
        
        #endregion //Public		
    
        #region Protected

        #region OnMappingsChanged
        /// <summary>
        /// Called after the contents of a map have changed.
        /// </summary>
        protected virtual void OnMappingsChanged(EventArgs args)
        {
            // The handler is copied to a local so that a subscriber detaching between the null
            // check and the call cannot cause a null invocation.
            var handler = this.MappingsChanged;
            if (null != handler)
                handler(this, args);
        }
        #endregion //OnMappingsChanged

        #region RemoveAll

        /// <summary>
        /// Removes all mappings.
        /// </summary>
        protected void RemoveAll()
        {
            // Raises MappingsChanged unconditionally, even if nothing was stored.
            this.Map.Clear();
            this.OnMappingsChanged(EventArgs.Empty);
        }
        #endregion //RemoveAll
        
        #endregion //Protected		
    
        #region Internal
        
        #region None

        internal void OnAmbientPropertyChanged(AmbientPropertyManager ambientPropertyManager)
        {
            // Enumerates Values directly, so the appearance callback must not add or remove
            // entries in this map during the loop.
            foreach (TextDocumentAppearance appearance in this.Map.Values)
            { 
                appearance.OnAmbientPropertyChanged(ambientPropertyManager);
            }          
        }
        #endregion //None
        
        #endregion //Internal		
    
        #region Private

        #region None


        #endregion //None
    
        #endregion //Private		

        #endregion //Methods						
    }
}
