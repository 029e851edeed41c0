/*
 * Builds table columns that each read one reflected property from a result object and write it
 * into a DataTable row. ColumnManager reads the column definitions once from the "TableColumns"
 * configuration store into a static list, building each entry through ColumnHandler.Factory from
 * keys suffixed with the column index. It skips invalid entries and entries whose full name is
 * already in the list. SaveColumnsToStore writes that list back under consecutive indices. For
 * each column, AddColumnHeader must run before AddColumn, because it creates the DataColumn names
 * that AddColumn writes to and can rename user result and stand object columns.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using Teldevex.Galrivik.BaseLayer.ConfigurationHandling;
using Teldevex.Galrivik.BaseLayer.Reflection;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using Teldevex.Galrivik.DomainLayer.Forest.SpeciesClass;
using Teldevex.Galrivik.DomainLayer.ProjectHandling;
using Teldevex.Galrivik.DomainLayer.UserDefined;

namespace Teldevex.Galrivik.ApplicationLayer.StandVis.Table
{
	public class ColumnHandler
	{
		/// <summary>
		/// Display name plus result-type and species suffix; AddColumnHeader may overwrite it,
		/// which changes FullName.
		/// </summary>
		private string _name;
		/// <summary>
		/// Description from the declaring type's TreatmentUnitResultAttribute, or the type name
		/// when that is absent or empty; it is the prefix of FullName.
		/// </summary>
		private string _resultTypeName;
		private PropertyInfo _property;
		/// <summary>
		/// Kept only for SpeciesCollection properties; it selects one species value and makes the
		/// column double typed.
		/// </summary>
		private SpeciesGroupCode? _species = null;
		private TreatmentUnitResultType _treatmentUnitResultType;

		/// <summary>
		/// Reads the five keys for one index, so colNo 3 reads "ColumnAssembly3" and so on. It
		/// returns null on an empty assembly, type or property name, on an IOException from
		/// Assembly.Load, on an unknown type or property, or on a SpeciesCollection property
		/// without a valid species.
		/// </summary>
		public static ColumnHandler Factory( ConfigurationStore store, int colNo )
		{
			string asmName = store.GetString( "ColumnAssembly"   + colNo, "" );
			string typName = store.GetString( "ColumnType"       + colNo, "" );
			string propNam = store.GetString( "ColumnProperty"   + colNo, "" );
			string spcName = store.GetString( "ColumnSpecies"    + colNo, "" );
			string rType   = store.GetString( "ColumnResultType" + colNo, "" );

			if ( ( asmName.Length == 0 ) || ( typName.Length == 0 ) || ( propNam.Length == 0 ) )
				return null;

			Assembly asm;
			try
			{
				asm = Assembly.Load( asmName );
			}
			catch ( System.IO.IOException )
			{
				// Not found, or not loadable.
				return null;
			}

			Type typ = asm.GetType( typName, false );
			if ( typ == null )
				return null;

			PropertyInfo prop = typ.GetProperty( propNam );
			if ( prop == null )
				return null;

			// Enum.IsDefined needs an exact member name, so an empty or unknown name leaves spc
			// null instead of reaching Enum.Parse.
			SpeciesGroupCode? spc = null;
			if ( Enum.IsDefined( typeof( SpeciesGroupCode ), spcName ) )
				spc = (SpeciesGroupCode) Enum.Parse( typeof( SpeciesGroupCode ), spcName, true );

			// A species collection cannot yield a single value without a species, so the entry is
			// rejected.
			if ( prop.PropertyType.Equals( typeof( SpeciesCollection ) ) && ( spc == null ) )
				return null;

			// A species stored for a non-collection property is dropped so it cannot alter the
			// name suffix or the column type.
			if ( prop.PropertyType.Equals( typeof( SpeciesCollection ) ) == false && ( spc != null ) )
				spc = null;

			// Falls back to Treatment when the stored result type is empty or unknown.
			TreatmentUnitResultType treatmentUnitResultType = TreatmentUnitResultType.Treatment;
			if ( Enum.IsDefined( typeof( TreatmentUnitResultType ), rType ) )
				treatmentUnitResultType = (TreatmentUnitResultType) Enum.Parse( typeof( TreatmentUnitResultType ), rType, true );

			return new ColumnHandler( prop, spc, treatmentUnitResultType );
		}

		/// <summary>
		/// A property displayed as "Volume" with result type After and a species gets the name
		/// "Volume After " followed by the species name.
		/// </summary>
		public ColumnHandler( PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType )
		{
			_property = property;
			_species = species;
			_treatmentUnitResultType = treatmentUnitResultType;

			_name = getDisplayNameForName( property );
			_name += this.getSuffixForName();
			TreatmentUnitResultAttribute attribute = (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute( _property.DeclaringType, typeof( TreatmentUnitResultAttribute ) );
			_resultTypeName = ( attribute != null ) && ( attribute.Description.Length > 0 ) ? attribute.Description : _property.DeclaringType.Name;
		}

		private string getDisplayNameForName( PropertyInfo property )
		{
			// Reads the attribute from _property rather than the parameter; every caller passes
			// _property, so the two agree.
			System.ComponentModel.DisplayNameAttribute attribute = (System.ComponentModel.DisplayNameAttribute)Attribute.GetCustomAttribute( _property, typeof( System.ComponentModel.DisplayNameAttribute ) );
			if (attribute == null)
			{
				return property.Name;
			}
			return attribute.DisplayName;
		}

		public PropertyInfo Property
		{
			get { return _property; }
		}

		public SpeciesGroupCode? Species
		{
			get { return _species; }
		}

		public TreatmentUnitResultType TreatmentUnitResultType
		{
			get { return _treatmentUnitResultType; }
		}


		public string Name
		{
			get { return _name; }
		}

		public string ResultTypeName
		{
			get { return _resultTypeName; }
		}

		/// <summary>
		/// A result type name "SiteData" and name "Volume" give "SiteData.Volume", used both as the
		/// DataColumn name and as the duplicate key in ColumnManager.
		/// </summary>
		public string FullName
		{
			get { return _resultTypeName + "." + _name; }
		}

		/// <summary>
		/// SpeciesClassData gets one double column per species class group, named by group name and
		/// _name without the FullName prefix. User result and stand object properties are renamed
		/// first and get string columns. Other properties get a double column when a species is set
		/// and a string column otherwise.
		/// </summary>
		public void AddColumnHeader( DataColumnCollection cols, Project project, TreatmentUnit treatmentUnit )
		{
			if( _property.DeclaringType == typeof( SpeciesClassData ) )
			{
				// Group names and count come from the project's default standwise control table,
				// the same lookup AddColumn uses, so header and value names match.
				SpeciesClassControlTable control = (SpeciesClassControlTable)ControlCategory.GetDefault( project, Teldevex.Galrivik.BaseLayer.ConfigurationHandling.ControlCategoryType.Standwise ).GetControlTable( typeof( SpeciesClassControlTable ) );

				string[] names = control.Names;

				for( int g = 0, number = control.NumGroups; g < number; g++ )
					cols.Add( new DataColumn( names[ g ] + " " + _name, typeof( double ) ) );
			}
			else if( _property.ReflectedType.Equals( typeof( UserResultData ) ) )
			{
				// Replacing _name here changes FullName for every later AddColumn call on this
				// handler.
				_name = this.getUserResultName( _property, project );

				cols.Add( new DataColumn( this.FullName, typeof(string) ) );
			}
			else if(_property.ReflectedType.Equals(typeof (StandObjectData)))
			{
				_name = this.getStandObjectDataName(_property, treatmentUnit);
				cols.Add(new DataColumn(FullName, typeof (string)));
			}
			else
			{
				if ( _species != null )
					cols.Add( new DataColumn( this.FullName, typeof( double ) ) );
				else
					cols.Add( new DataColumn( this.FullName, typeof( string ) ) );
			}
		}

		/// <summary>
		/// Takes SiteData or StandObjectData from the treatment unit. Other types are taken from
		/// the Before, After or Treatment list that matches the result type, at index resultNo. A
		/// null result, an index past the end, a throwing getter or a null value all leave the cell
		/// unset.
		/// </summary>
		public void AddColumn( Result p, DataRow r, Project project, int resultNo )
		{
			object o = null;
			if ( p != null )
			{
				if ( _property.DeclaringType == typeof( SiteData ) )
					o = p.TreatmentUnit.SiteData;
				else if ( _property.DeclaringType == typeof( StandObjectData ) )
				{
					o = p.TreatmentUnit.StandObjectData;
				}
				else
				{
					if ( _treatmentUnitResultType == TreatmentUnitResultType.Before && p.ContainsBefore( _property.DeclaringType ) )
					{
						object[] objs = p.Before( _property.DeclaringType );
						if (resultNo < objs.Length)
							o = objs[resultNo];
					}
					if ( _treatmentUnitResultType == TreatmentUnitResultType.After && p.ContainsAfter( _property.DeclaringType ) )
					{
						object[] objs = p.After( _property.DeclaringType );
						if (resultNo < objs.Length)
							o = objs[resultNo];
					}
					if ( _treatmentUnitResultType == TreatmentUnitResultType.Treatment && p.ContainsTreatment( _property.DeclaringType ) )
					{
						object[] objs = p.Treatment( _property.DeclaringType );
						if (resultNo < objs.Length)
							o = objs[resultNo];
					}
				}
			}

			if (o == null)
			{
				return;
			}
			object obj;
			try
			{
				// Getter exceptions are swallowed so one failing property only leaves its own cell
				// empty.
				obj = _property.GetValue(o, null);
			}
			catch (Exception)
			{
				return;
			}

			if ( obj == null )
			{
				return;
			}
			
			NumberOfDecimalsAttribute attribute = (NumberOfDecimalsAttribute)Attribute.GetCustomAttribute( _property, typeof( NumberOfDecimalsAttribute ) );

			// A NumberOfDecimals value of 2 gives "F2"; without the attribute three decimals are
			// used.
			string format = ( attribute != null ) ? "F" + attribute.NumberOfDecimals : "F3";



			if ( _species != null )
			{
				SpeciesCollection val = (SpeciesCollection)obj;
				double dblVal = val[ _species.Value ];

				// Infinity and NaN skip the rounding below and are stored unchanged.
				if ( double.IsInfinity( dblVal ) || double.IsNaN( dblVal ) )
				{
					r[ FullName ] = dblVal;
					return;
				}

				// Rounds by formatting and parsing back: 12.34567 with "F3" becomes "12.346" and
				// then 12.346. Both steps use the current culture.
				string s = dblVal.ToString( format );
				dblVal = Double.Parse( s );
                
				r[ FullName ] = dblVal;
			}
			else
			{
				// Nullable doubles are unwrapped here; NaN becomes DBNull, unlike the species
				// branch, which keeps NaN.
				if ( HGeneric.ConvertNullableToUnderlyingType( _property.PropertyType ).Equals( typeof( double ) ) )
				{
					double dblVal = Convert.ToDouble(obj);
					if(Double.IsNaN(dblVal))
					{
						r[ FullName ] = DBNull.Value;
						return;
					}
					string s = dblVal.ToString( format );
					dblVal = Double.Parse( s );
					r[FullName] = dblVal;
                }
				else
				{
					if( _property.DeclaringType == typeof( SpeciesClassData ) )
					{
						SpeciesClassControlTable control = (SpeciesClassControlTable)ControlCategory.GetDefault( project, Teldevex.Galrivik.BaseLayer.ConfigurationHandling.ControlCategoryType.Standwise ).GetControlTable( typeof( SpeciesClassControlTable ) );

						string[] names = control.Names;
						int n = control.NumGroups;
						// The value is cast to double[] and read for NumGroups entries, and each
						// is rounded into the per-group column made by AddColumnHeader.
						double[] dblArr = (double[])obj;

						for( int g = 0; g < n; g++ )
						{
							string s = dblArr[ g ].ToString( format );
							double d = Double.Parse( s );
							r[ names[ g ] + " " + _name ] = d;
						}
					}
					else
					{
						// Stored as returned; the header made a string column for this case.
						r[ FullName ] = obj;
					}
				}
			}
		}

		/// <summary>
		/// Writes the keys Factory reads back under the same index. Factory ignores a species key
		/// left over from an earlier save when the property is not a collection. colNo is advanced
		/// by ref so the caller ends with the count.
		/// </summary>
		public virtual void SaveColumn( ConfigurationStore store, ref int colNo )
		{
			store.SetString( "ColumnAssembly"   + colNo, _property.DeclaringType.Assembly.FullName );
			store.SetString( "ColumnType"       + colNo, _property.DeclaringType.FullName );
			store.SetString( "ColumnProperty"   + colNo, _property.Name );
			store.SetString( "ColumnResultType" + colNo, _treatmentUnitResultType.ToString() );
			
			if ( _species != null )
				store.SetString( "ColumnSpecies"    + colNo, _species.ToString() );

			colNo++;
		}

		/// <summary>
		/// Uses the project's user result description at PropertyIndex minus one and keeps the
		/// suffix. It falls back to display name plus suffix when there is no project, no
		/// definition or no description.
		/// </summary>
		private string getUserResultName( PropertyInfo property, Project project )
		{
			string res = getDisplayNameForName(property);
			string suffix = this.getSuffixForName();
			string name = res + suffix;
			if(project == null)
			{
				return name;
			}
			UserResultDefinition definition = project.GetItem<UserResultDefinition>();
			if(definition == null)
			{
				return name;
			}
			int userresultPropertyIndex = UserResultData.PropertyIndex( property ) - 1;
			string descr = definition[userresultPropertyIndex].Description;
			if(String.IsNullOrEmpty(descr))
			{
				return name;
			}
			return descr + suffix;
		}

		/// <summary>
		/// With an alias the name becomes display name, " : ", alias, then suffix; without a
		/// treatment unit or alias the plain name is used.
		/// </summary>
		private string getStandObjectDataName(PropertyInfo property, TreatmentUnit treatmentUnit)
		{
			string res = getDisplayNameForName(property);
			string suffix = this.getSuffixForName();
			string name = res + suffix;
			if(treatmentUnit == null)
			{
				return name;
			}
			StandRegisterColumnAliasAttribute attribute = (StandRegisterColumnAliasAttribute)Attribute.GetCustomAttribute(property, typeof(StandRegisterColumnAliasAttribute));
			string alias = treatmentUnit.StandRegisterColumnAlias.GetAlias(attribute);
			if(string.IsNullOrEmpty(alias))
			{
				return name;
			}
			return res + " : " + alias + suffix;

		}

		/// <summary>
		/// Before with no species gives " Before"; Treatment adds no result-type word, only the
		/// species name if one is set.
		/// </summary>
		private string getSuffixForName()
		{
			string suffix = string.Empty;
			if(_treatmentUnitResultType == TreatmentUnitResultType.Before || _treatmentUnitResultType == TreatmentUnitResultType.After)
			{
				suffix += (" " + _treatmentUnitResultType.ToString());
			}
			if ( _species != null )
			{
				suffix += (" " + _species.ToString());
			}
			return suffix;
		}
	}

	public class ColumnManager
	{
		/// <summary>
		/// Static cache shared with the selection form, which clears and refills this same list
		/// before saving.
		/// </summary>
		private static List<ColumnHandler> _columns = null;

		/// <summary>
		/// Only the first call reads the store; later calls return the same list.
		/// </summary>
		public static List<ColumnHandler> LoadColumnsFromStore()
		{
			if ( _columns == null )
			{
				_columns = new List<ColumnHandler>();

				List<string> colNames = new List<string>();

				ConfigurationStore store = Configuration.Instance.GetStore( "TableColumns" );
				int count = store.GetInt32( "ColumnCount", 0 );

				for ( int i = 0; i < count; ++i )
				{
					ColumnHandler col = ColumnHandler.Factory( store, i );
					// The first entry with a given FullName wins; skipped entries make saved
					// indices compact on the next save.
					if ( ( col != null ) && ( !colNames.Contains( col.FullName ) ) )
					{
						_columns.Add( col );
						colNames.Add( col.FullName );
					}
				}
			}

			return _columns;
		}

		/// <summary>
		/// Writes the list in order from index 0, then ColumnCount. Before any load the count is 0.
		/// Keys past the new count remain but are never read, because loading stops at ColumnCount.
		/// </summary>
		public static void SaveColumnsToStore()
		{
			int no = 0;
			ConfigurationStore store = Configuration.Instance.GetStore( "TableColumns" );
			if ( _columns != null )
			{
				foreach ( ColumnHandler col in _columns )
				{
					col.SaveColumn( store, ref no );
				}
			}
			store.SetInt32( "ColumnCount", no );
			store.Save();
		}
	}
}
