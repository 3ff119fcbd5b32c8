/*
 * Keeps dropdown entries as pairs of a display option and a data string, in insertion order, and
 * maps between a list index and its data.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace Ixvirex.Extensions
{
    [Serializable]
    class DropdownData
    {
		protected class Unit
		{
		    public Dropdown.OptionData Option;
			public string Data;
		}
	
	    protected List<Unit> mItems = new List<Unit>();

        public virtual void Add( string _opt, string _data )
		{
		    mItems.Add( new Unit() { Option = new Dropdown.OptionData( _opt ), Data = _data } );
		}
		
		public virtual void Clear()
		{
		    mItems.Clear();
		}
		
		/// <summary>
		/// Builds a new list on each call, but the list holds the same OptionData objects stored in
		/// the items.
		/// </summary>
		public List<Dropdown.OptionData> GetOptionList()
		{
		    List<Dropdown.OptionData> cList = new List<Dropdown.OptionData>();
		    
		    for( int i=0 ; i<mItems.Count ; ++i )
		    {
		        cList.Add( mItems[i].Option );
		    }
		
		    return cList;
		}
		
		public string GetData( int _index )
		{
		    return mItems[_index].Data;
		}
		
		/// <summary>
		/// Returns the first matching index; with no match, or with an empty list, it returns 0,
		/// the first position.
		/// </summary>
		public int IndexOf( string _data )
		{
		    for( int i=0 ; i<mItems.Count ; ++i )
		    {
		        if( mItems[i].Data.Equals( _data ) )
		        {
		            return i;
		        }
		    }
		    return 0;
		}
		
		protected Dropdown.OptionData CreateOptionData( string _opt )
		{
		    return new Dropdown.OptionData( _opt );
		}
	}    
}
