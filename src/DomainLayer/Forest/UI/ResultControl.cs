using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Galrivik.DomainLayer.CommonForestModels;

namespace Teldevex.Galrivik.DomainLayer.Forest.UI
{
	/// <summary>
	/// Check box tree of result properties: one root per result type (tagged with the
	/// TreatmentUnitResultType), a node per result class (Type), a node per property (PropertyInfo)
	/// and, under SpeciesCollection properties, a node per species (SpeciesGroupCode).
	/// </summary>
	public class ResultControl : System.Windows.Forms.UserControl
	{
		/// <summary>How much of the tree can be selected.</summary>
		public enum SelectionMode { Full }

		/// <summary>Which extra data types are offered.</summary>
		public enum SelectionTypes { SiteData }

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TreeView treeView;
		private bool _checking;

		public ResultControl()
		{
			InitializeComponent();
		}

		/// <summary>Kept as set; does not change the tree.</summary>
		public SelectionMode Mode { get; set; }

		/// <summary>Kept as set; does not change the tree.</summary>
		public SelectionTypes Types { get; set; }

		/// <summary>Whether LoadTree adds the After root.</summary>
		public bool ShowAfterResults { get; set; }

		/// <summary>Kept as set; does not change the tree.</summary>
		public bool ShowOnlyGeneratedResults { get; set; }

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeView = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.CheckBoxes = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(250, 300);
			this.treeView.TabIndex = 0;
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			// 
			// ResultControl
			// 
			this.Controls.Add(this.treeView);
			this.Name = "ResultControl";
			this.Size = new System.Drawing.Size(250, 300);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the tree: Before, After (when ShowAfterResults) and Treatment roots, with the
		/// non-treatment result classes under Before and After and the treatment ones under Treatment.
		/// </summary>
		public void LoadTree()
		{
			treeView.BeginUpdate();
			treeView.Nodes.Clear();
			TreeNode before = addRoot( TreatmentUnitResultType.Before );
			TreeNode after = ShowAfterResults ? addRoot( TreatmentUnitResultType.After ) : null;
			TreeNode treatment = addRoot( TreatmentUnitResultType.Treatment );

			foreach ( Type type in TreatmentUnitResultAttribute.MarkedTypes() )
			{
				TreatmentUnitResultAttribute attribute = getAttribute( type );
				if ( attribute.TreatmentResult )
				{
					treatment.Nodes.Add( createTypeNode( type ) );
				}
				else
				{
					before.Nodes.Add( createTypeNode( type ) );
					if ( after != null )
						after.Nodes.Add( createTypeNode( type ) );
				}
			}
			treeView.EndUpdate();
		}

		/// <summary>Adds a class under the Treatment root (used for site and stand object data).</summary>
		public void AddType( Type type )
		{
			TreeNode root = findRoot( TreatmentUnitResultType.Treatment );
			if ( root != null )
				root.Nodes.Add( createTypeNode( type ) );
		}

		/// <summary>
		/// Checks the node of the property (or of its species, for a SpeciesCollection property)
		/// under the root of the result type, optionally expanding the path to it.
		/// </summary>
		public void CheckProperty( PropertyInfo property, TreatmentUnitResultType type, SpeciesGroupCode? species, bool expand )
		{
			TreeNode node = findPropertyNode( findRoot( type ), property );
			if ( node == null )
				return;

			if ( species.HasValue && node.Nodes.Count > 0 )
			{
				node = findNode( node.Nodes, species.Value );
				if ( node == null )
					return;
			}

			node.Checked = true;
			if ( expand )
			{
				for ( TreeNode parent = node.Parent; parent != null; parent = parent.Parent )
					parent.Expand();
			}
		}

		/// <summary>Collapses every node.</summary>
		public void CollapseAll()
		{
			treeView.CollapseAll();
		}

		/// <summary>Unchecks every node.</summary>
		public void UncheckAllNodes()
		{
			setChecked( treeView.Nodes, false );
		}

		/// <summary>
		/// The checked properties under the root of the result type; the value is null for a plain
		/// property and the checked species for a SpeciesCollection property.
		/// </summary>
		public Dictionary<PropertyInfo, List<SpeciesGroupCode>> GetSelectedProperties( TreatmentUnitResultType type )
		{
			Dictionary<PropertyInfo, List<SpeciesGroupCode>> result = new Dictionary<PropertyInfo, List<SpeciesGroupCode>>();
			TreeNode root = findRoot( type );
			if ( root == null )
				return result;

			foreach ( TreeNode typeNode in root.Nodes )
			{
				foreach ( TreeNode propertyNode in typeNode.Nodes )
				{
					PropertyInfo property = (PropertyInfo)propertyNode.Tag;
					if ( property.PropertyType == typeof( SpeciesCollection ) )
					{
						List<SpeciesGroupCode> speciesList = new List<SpeciesGroupCode>();
						foreach ( TreeNode speciesNode in propertyNode.Nodes )
						{
							if ( speciesNode.Checked )
								speciesList.Add( (SpeciesGroupCode)speciesNode.Tag );
						}
						if ( speciesList.Count > 0 )
							result[ property ] = speciesList;
					}
					else if ( propertyNode.Checked )
					{
						result[ property ] = null;
					}
				}
			}
			return result;
		}

		private TreeNode addRoot( TreatmentUnitResultType type )
		{
			TreeNode root = new TreeNode( type.ToString() );
			root.Tag = type;
			treeView.Nodes.Add( root );
			return root;
		}

		private TreeNode findRoot( TreatmentUnitResultType type )
		{
			return findNode( treeView.Nodes, type );
		}

		private static TreeNode findNode( TreeNodeCollection nodes, object tag )
		{
			foreach ( TreeNode node in nodes )
			{
				if ( tag.Equals( node.Tag ) )
					return node;
			}
			return null;
		}

		/// <summary>
		/// Matches on declaring type and name, since a stored property is looked up on its declaring
		/// type while an inherited property's node was reflected from the derived class.
		/// </summary>
		private static TreeNode findPropertyNode( TreeNode root, PropertyInfo property )
		{
			if ( root == null || property == null )
				return null;

			foreach ( TreeNode typeNode in root.Nodes )
			{
				foreach ( TreeNode propertyNode in typeNode.Nodes )
				{
					PropertyInfo p = (PropertyInfo)propertyNode.Tag;
					if ( p.DeclaringType == property.DeclaringType && p.Name == property.Name )
						return propertyNode;
				}
			}
			return null;
		}

		private static TreatmentUnitResultAttribute getAttribute( Type type )
		{
			return (TreatmentUnitResultAttribute)Attribute.GetCustomAttribute( type, typeof( TreatmentUnitResultAttribute ) );
		}

		/// <summary>Builds the node of a class with a child per public readable property.</summary>
		private static TreeNode createTypeNode( Type type )
		{
			TreatmentUnitResultAttribute attribute = getAttribute( type );
			TreeNode typeNode = new TreeNode( attribute != null && !string.IsNullOrEmpty( attribute.Description ) ? attribute.Description : type.Name );
			typeNode.Tag = type;

			foreach ( PropertyInfo property in type.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
			{
				if ( property.GetGetMethod() == null || property.GetIndexParameters().Length > 0 )
					continue;

				DisplayNameAttribute displayName = (DisplayNameAttribute)Attribute.GetCustomAttribute( property, typeof( DisplayNameAttribute ) );
				TreeNode propertyNode = new TreeNode( displayName != null ? displayName.DisplayName : property.Name );
				propertyNode.Tag = property;

				if ( property.PropertyType == typeof( SpeciesCollection ) )
				{
					foreach ( SpeciesGroupCode species in Enum.GetValues( typeof( SpeciesGroupCode ) ) )
					{
						TreeNode speciesNode = new TreeNode( species.ToString() );
						speciesNode.Tag = species;
						propertyNode.Nodes.Add( speciesNode );
					}
				}
				typeNode.Nodes.Add( propertyNode );
			}
			return typeNode;
		}

		private static void setChecked( TreeNodeCollection nodes, bool value )
		{
			foreach ( TreeNode node in nodes )
			{
				node.Checked = value;
				setChecked( node.Nodes, value );
			}
		}

		/// <summary>A user check or uncheck applies to all descendants.</summary>
		private void treeView_AfterCheck( object sender, TreeViewEventArgs e )
		{
			if ( _checking || e.Action == TreeViewAction.Unknown )
				return;

			_checking = true;
			try
			{
				setChecked( e.Node.Nodes, e.Node.Checked );
			}
			finally
			{
				_checking = false;
			}
		}
	}
}
