using System;
using System.Collections.Generic;
using Persistency.Model;

namespace Persistency.DAL
{
    //----------------------------------------------------------------------------
    /// <summary>
    /// Defines mapping methods full datastore CRUD. The CRUD name refers to the common functionalities 
    /// for manipulating persistent business objects: create, read, update, and delete. 
    /// More precisely, CRUD refers to the Data Access Object (DAO) Pattern for managing persistent data.
    /// </summary>
    //---------------------------------------------------------------------------- 
    interface IMapper
    {
        #region Methods

		// Search all objects of Mapped class, default lazyness
        //----------------------------------------------------------------------------
        /// <summary>
        /// Create or refresh operations
        /// </summary>
		/// <returns>A list with objects of the Mapped Class</returns>
        //---------------------------------------------------------------------------- 
		List<object> Get(); // Search all objects of Mapped class, default lazyness

		// Search only those objects of Mapped class that have their attirbutes equal to
		// their corresponding class fields attributes that are <> null: class fields as search template
        //----------------------------------------------------------------------------
        /// <summary>
        /// Search / exist / retrieve method
        /// </summary>
        /// <param name="filter">The object filter (a template with the fields values to search for values<>null</param>
        /// <returns>A list with objects of the Mapped Class</returns>
        //---------------------------------------------------------------------------- 
		List<object> Get(object filter);		// Only not null fields (object template filter as parameter)

		// Search only those objects of Mapped class that match the criteria of another object that is of same
		// class for the attributes <> null
        //----------------------------------------------------------------------------
        /// <summary>
        /// Search only those objects of Mapped class that match the criteria of another object that is of same class for the attributes <> null.
        /// <e>g. AND condition in the filter</e>
        /// <e>.. </e>
        /// <e>NOTE: If entity and objFilter are the same object, only the following fields are checked for <> null: 
        /// Flag, EnergyLossCause, EnergyLossGrouped, SampleRate, OverviewFlag, StationId</e>
        /// </summary>
        /// <param name="entity">The entity whose search template is to match: the entity provides a filter</param>
        /// <returns>A list with objects of the Mapped Class</returns>
        //----------------------------------------------------------------------------
		List<object> Get(object entity, object filter); // Search object with a filter (other object same TYPE as first)


		// Search only those objects of Mapped class that match the criteria of another 2 objects objects that are of same
		// class as the 1st object and of the same class between them for the attributes <> null
        //----------------------------------------------------------------------------
        /// <summary>
        /// Search only those objects of Mapped class that match the criteria of another 2 objects objects that are of same
		///	class as the 1st object and of the same class between them for the attributes <> null (AND)
        /// </summary>
        /// <param name="entity">The entity whose search template is to match: the entity provides a filter</param>
        /// <returns>A list with objects of the Mapped Class</returns>
        //----------------------------------------------------------------------------
		List<object> Get(object entity, object filterObj1, object filterObj2); // Search object with two filter objects

		// Search a single object with a given uid (useful since we can have only one uid field)
        /// <summary>
        /// Search a single object with a given uid (useful since we can have only one uid field)
        /// </summary>
        /// <param name="uid">The unique id of the object to search for</param>
        /// <returns>The object found, or null</returns>
        //----------------------------------------------------------------------------
        object Get(Guid uid);

        //----------------------------------------------------------------------------
        /// <summary>
        /// Create or updates the object into its mapped persistent storage
        /// </summary>
        /// <param name="obj">The object to create/update: the object cannot be null</param>
        //---------------------------------------------------------------------------- 
        void Set(object obj); // Create or updates the object into its mapped persistent storage

		// Delete

		// isRealDelete == true: definitive deletion (from persistent storage)
		// isRealDelete == false: delete from memory version (potential to raise errors to be catched, not implemented)

        // Delete an object from the storage
        //----------------------------------------------------------------------------
        /// <summary>
        /// Remove the object from the persistent storage
        /// </summary>
        /// <param name="obj">The object to remove; the object cannot be null</param>
        /// <param name="isRealDelete">Not in use</param>
        /// <example>MyMapper.remove(this, false);</example>
        //---------------------------------------------------------------------------- 
        void Remove(object obj, bool isRealDelete); // Delete an object from the storage


		// Delete those objects of 1st parameter Type, after filtering objFilter
		// Example: delete all AnxProcessi objects that have batch_id == batch_id of objFilter object
        //----------------------------------------------------------------------------
        /// <summary>
        /// Remove those objects of 1st parameter Type , after filtering objFilter
        /// Example: delete all AnxProcessi objects that have batch_id == batch_id of objFilter object
        /// </summary>
        /// <param name="obj">The entity that must match the remove template</param>
        /// <param name="objFilter">The filter object</param>
        /// <param name="isRealDelete">Not in use</param>
        /// <example>MyMapper.remove(this, false);</example>
        //---------------------------------------------------------------------------- 
        void Remove(object obj, object objFilter, bool isRealDelete);

        //----------------------------------------------------------------------------
        /// <summary>
        /// DROP and/or CREATE methods on a table
        /// </summary>
        //----------------------------------------------------------------------------
        void RecreateTable();

        //----------------------------------------------------------------------------
        /// <summary>
        /// Clears the cached objects
        /// </summary>
        //----------------------------------------------------------------------------
        void ClearCache();

        //----------------------------------------------------------------------------
        /// <summary>
        /// Closes the database connection
        /// </summary>
        //----------------------------------------------------------------------------
        void CloseDatabase();
        #endregion
    }
}
