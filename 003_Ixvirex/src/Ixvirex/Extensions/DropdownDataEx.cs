/*
 * Mirrors every change to the stored pairs onto a UI Dropdown. Item i and dropdown option i
 * describe the same entry as long as nothing else edits the dropdown's options.
 */
using UnityEngine.UI;

namespace Ixvirex.Extensions
{
    internal class DropdownDataEx : DropdownData
	{
		private Dropdown mDropdown;
		
		public DropdownDataEx( Dropdown _dd )
		{
		    mDropdown = _dd;
            mDropdown.value = 0;
		}
		
		public override void Add( string _opt, string _data )
		{
			base.Add( _opt, _data );
			
			mDropdown.options.Add( CreateOptionData( _opt ) );
		}
		
		public override void Clear()
		{
		    base.Clear();
		    
		    mDropdown.options.Clear();
		}
		
		/// <summary>
		/// A value that isn't found selects the first option, because IndexOf falls back to 0;
		/// RefreshShownValue then updates the caption.
		/// </summary>
		public void Select( string _value )
		{
		    mDropdown.value = IndexOf( _value );
		    mDropdown.RefreshShownValue();
		}
		
		/// <summary>
		/// Removes only the first matching entry, taking it out of both lists at the same index.
		/// </summary>
		public void Remove( string _value )
		{
		    for( int i=0 ; i<mItems.Count ; ++i ) 
		    {
		        if( mItems[i].Data.Equals( _value ) )
		        {
		            mItems.RemoveAt( i );
		            mDropdown.options.RemoveAt( i );
		            break;
		        }
		    }
		}
		
		public bool IsContain( string _value )
		{
		    for( int i=0 ; i<mItems.Count ; ++i ) 
		    {
		        if( mItems[i].Data.Equals( _value ) )
		        {
		            return true;
		        }
		    }
		    return false;
		}
	}
}
