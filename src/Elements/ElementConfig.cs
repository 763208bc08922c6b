using System;
using System.Xml;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Registration;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// Description of ElementConfig.
	/// </summary>
	public class ElementConfigBase : IElementNameGroupSubGroup, IElementId
	{
		private Features.Strings.IStrPtr _namePtr, _groupPtr, _subgroupPtr;

		/// <summary>
		/// The name, group and subgroup as translatable texts; setting one sets the text.
		/// </summary>
		public Features.Strings.IStrPtr NamePtr { get { return ElementStrPtr.Of(Name, ref _namePtr); } set { _namePtr = value; Name = value == null ? null : value.Str; } }
		public Features.Strings.IStrPtr GroupPtr { get { return ElementStrPtr.Of(Group, ref _groupPtr); } set { _groupPtr = value; Group = value == null ? null : value.Str; } }
		public Features.Strings.IStrPtr SubgroupPtr { get { return ElementStrPtr.Of(Subgroup, ref _subgroupPtr); } set { _subgroupPtr = value; Subgroup = value == null ? null : value.Str; } }

		/// <summary>
		/// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
		/// </summary>
		public string GroupSubgroupNameConcat
		{
			get { return ElementStrPtr.GroupSubgroupName(Group, Subgroup, Name); }
		}


		public uint Id { get; set; }
		
		public string ElementName { get { return "config"; } }

		public string Name { get; set; }//can be changed by the user
		
		
		public string GroupNameConcat { get { return Group+" "+Name; }}

		public bool Disabled{ get; set; }
		
		public string stringValue { get; set; }

		/// <summary>
		/// The value is a secret (the element's entry says so, ISecret): an export that hides
		/// secrets leaves it out.
		/// </summary>
		public bool IsSecret { get; set; }
		
		public string Group { get; set; }

		public string Subgroup {get; set;}

		public ElementConfigBase(uint anid, string aName)
		{
			Id = anid;
			Name = aName;
		}
		
		//Represents Name Group Subgroup value Control or Config elements
		public void AddXMLText(XmlWriter xmlWriter)
		{
			AddXMLText(xmlWriter, false);
		}

		/// <summary>
		/// Same as AddXMLText(xmlWriter); with hideSecret, the value of a secret is left out.
		/// </summary>
		public void AddXMLText(XmlWriter xmlWriter, bool hideSecret)
		{
			xmlWriter.WriteStartElement("config");
			
			xmlWriter.WriteStartAttribute("id");
			xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
			xmlWriter.WriteEndAttribute();
			
			xmlWriter.WriteStartAttribute("name");
			xmlWriter.WriteString(Name);
			xmlWriter.WriteEndAttribute();
			
			// An empty group or subgroup is left out of the XML.
			if(Group!="")
			{
				xmlWriter.WriteStartAttribute("group");
				xmlWriter.WriteString(Group);
				xmlWriter.WriteEndAttribute();
			}
			
			if(Subgroup!="")
			{
				xmlWriter.WriteStartAttribute("subgroup");
				xmlWriter.WriteString(Subgroup);
				xmlWriter.WriteEndAttribute();
			}

			if (!(hideSecret && IsSecret))
				xmlWriter.WriteString(stringValue);
			xmlWriter.WriteEndElement();
		}


	}



	/// <summary>
	/// Description of ElementConfig.
	/// </summary>
	public class ElementConfig: ElementConfigBase,  IElementNameGroupSubGroupWithDefault, ILinkableToEquipment,  IEntry, IHelp
	{
		public SomeEnum.Unit Unit;//normally none, but can be set different than the entry
		
		public SomeEnum.ECType MyECType;
		
		public static bool LogConfigurationChanges=true;


		MyGetDelegate _get;
		MySetDelegate _set;
		
		
		public delegate string[] GetArrayOfAvailableArguments();

		public delegate string MyGetDelegate();

		public delegate SomeEnum.SetValueCode MySetDelegate(string astring);

		public GetArrayOfAvailableArguments MyGetArrayOfAvailableArguments;

		/// <summary>
		/// The values offered for this setting (the same list as MyGetArrayOfAvailableArguments).
		/// </summary>
		public GetArrayOfAvailableArguments GetArrayOfChoices
		{
			get { return MyGetArrayOfAvailableArguments; }
			set { MyGetArrayOfAvailableArguments = value; }
		}

		/// <summary>
		/// Changing this setting changes other elements, so the page showing it is reloaded.
		/// </summary>
		public bool ImpactOtherElements;

		/// <summary>
		/// The page that helps to set this value, offered beside it on the web page.
		/// </summary>
		public WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardInfo Wizard;
		

		//can not be changed by the user
		public string NameDef { get; set; }
		public string GroupDef { get; set; }
		public string SubGroupDef { get; set; }
		

		//System help
		protected string _help;
		
		public string HelpRange;

		private Features.Strings.IStrPtr _helpPtr;

		/// <summary>
		/// The help text as a translatable text (IHelp).
		/// </summary>
		Features.Strings.IStrPtr IHelp.Help { get { return ElementStrPtr.Of(Help, ref _helpPtr); } }

		public string Help
		{
			get {
				// An empty help string is shown as "No information".
				if(_help=="")
					return "No information";
				return _help;
			}
			set {
				_help=value;
			}
		}

		

		public IEntryW EntryConfig;
		
		
		
		public SomeEnum.LicOptions RequLic;

		/// <summary>
		/// The value kept in the element itself, for the settings whose get/set delegates store their
		/// value here (the PLC names and expressions of Equipment.Expressions); not the delegates' value, which
		/// they read and write through it.
		/// </summary>
		public object ValueReadWrite;

		/// <summary>
		/// The value a PLC expression reads: the text of the setting (the expression reads numbers
		/// and True/False from it).
		/// </summary>
		public object GetObjectForPlc()
		{
			return Get();
		}

		public string Get()
		{
			// An attached entry takes priority over the get delegate. With neither, the value is
			// an empty string.
			if(EntryConfig!=null)
				return EntryConfig.ValueString;

			return  _get!=null?_get():"";
		}
		
		public void LoadFromElementConfigBase(ElementConfigBase eb, MyLicence lic)
		{
			Name=eb.Name;
			if(!string.IsNullOrEmpty(eb.Group))
				Group=eb.Group;
			
			if(!string.IsNullOrEmpty(eb.Subgroup))
				Subgroup=eb.Subgroup;
			
			// Restored values still go through the licence check, so a missing option blocks them.
			SetIfLicenceIsOk(eb.stringValue, lic);
		}
		
		public void CopyToElementConfigBase(ElementConfigBase eab)
		{
			eab.Name=Name;
			eab.Group=Group;
			eab.Subgroup=Subgroup;
			eab.stringValue=Get();
			ISecret secret = EntryConfig as ISecret;
			eab.IsSecret = secret != null && secret.IsSecret;
		}
		
		public void LoadFromEquConfig(Equipment equ)
		{
			// A value saved earlier for this id overrides the defaults.
			if(equ.EquipmentConfig.TableConfigBase.Contains(Id))
			{
				ElementConfigBase eb= equ.EquipmentConfig.TableConfigBase[Id];
				LoadFromElementConfigBase(eb, equ.CompasMonitoringGlobals.MyLicense);
			}
		}
		
		
		public void InitConfig(uint anid, string aName, string agroup, string asubgroup, SomeEnum.Unit aunit, string ahelp, string ahelpRange)
		{
			Id=anid;
			Name=aName;
			
			
			NameDef=aName;
			GroupDef=agroup;
			SubGroupDef=asubgroup;


			Group=agroup;
			Subgroup=asubgroup;

			
			Unit=aunit;
			
			Help=ahelp;
			HelpRange=ahelpRange;
		}


		
		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                     string agroup, string asubgroup, SomeEnum.Unit aunit,  IEntryW iconfig, 
		                     string ahelp): base(anid, aName)
		{

			InitConfig( anid,aName,agroup,  asubgroup,  aunit,  
			           ahelp,  "");
			
			_get=null;
			
			_set=null;

			EntryConfig=iconfig;
			
			// For float entries the range text is built from the entry's min, max and value.
			if(iconfig is EntFloatCf){
				EntFloatCf  c=iconfig as EntFloatCf;
				HelpRange=SomeFunctions.Range(c.Min,c.Max,c.Value);
			}



			LinkWithEquipment(equipment);
		}

		
		#region Link


		#region the forms of the newer linkable collections
		// A collection of Collections/ (LinkableCollection) gives its texts as translatable ones; where no group and
		// subgroup are given, the collection's own apply. The element goes into the collection, which links it.

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, SomeEnum.Unit aunit, MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange)
			: this((LinkableElements)owner, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), aunit, gd, sd, ahelp, ahelpRange)
		{
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, Unit aunit, MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange)
			: this(owner, anid, aName, agroup, asubgroup, ElementData.ToSomeEnumUnit(aunit), gd, sd, ahelp, ahelpRange)
		{
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, SomeEnum.Unit aunit, MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange)
			: this(owner, anid, aName, owner.Group, owner.Subgroup, aunit, gd, sd, ahelp, ahelpRange)
		{
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Unit aunit, MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange)
			: this(owner, anid, aName, owner.Group, owner.Subgroup, ElementData.ToSomeEnumUnit(aunit), gd, sd, ahelp, ahelpRange)
		{
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, SomeEnum.Unit aunit, IEntryW iconfig, string ahelp)
			: this((Equipment)null, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), aunit, iconfig, ahelp)
		{
			owner.Add(this);
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Features.Strings.IStrPtr agroup, Features.Strings.IStrPtr asubgroup, Unit aunit, IEntryW iconfig, string ahelp)
			: this(owner, anid, aName, agroup, asubgroup, ElementData.ToSomeEnumUnit(aunit), iconfig, ahelp)
		{
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, SomeEnum.Unit aunit, IEntryW iconfig, string ahelp)
			: this((Equipment)null, anid, ElementData.Text(aName), ElementData.Text(owner.Group), ElementData.Text(owner.Subgroup), aunit, iconfig, ahelp)
		{
			owner.Add(this);
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Unit aunit, IEntryW iconfig, string ahelp)
			: this(owner, anid, aName, ElementData.ToSomeEnumUnit(aunit), iconfig, ahelp)
		{
		}

		/// <summary>
		/// The same with a licence (a Features.License.LicInfo converts to its SomeEnum.LicOptions by name; an
		/// option this version's licences don't know is never held, so the setting stays locked).
		/// </summary>
		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, SomeEnum.Unit aunit, IEntryW iconfig, string ahelp, SomeEnum.LicOptions alic)
			: this(owner, anid, aName, aunit, iconfig, ahelp)
		{
			RequLic = alic;
		}

		public ElementConfig (Collections.LinkableCollection owner, uint anid, Features.Strings.IStrPtr aName, Unit aunit, IEntryW iconfig, string ahelp, SomeEnum.LicOptions alic)
			: this(owner, anid, aName, ElementData.ToSomeEnumUnit(aunit), iconfig, ahelp, alic)
		{
		}
		#endregion
		/// <summary>
		/// The element's kind and id as the pages show it ("CF12").
		/// </summary>
		public string SuffixId { get { return InternalStr.Cf.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

		/// <summary>
		/// The value has no unit to show (a number, a text, a state ...).
		/// </summary>
		public bool HasNoUnit { get { return SomeEnum.UnitToString(Unit) == ""; } }

		/// <summary>
		/// The value followed by its unit, when it has one; "Need License" where the licence lacks the setting's option.
		/// </summary>
		public string GetIfLicenceIsOkWithUnit(MyLicence myLicense)
		{
			if (RequLic != SomeEnum.LicOptions.None && !myLicense.HasOption(RequLic)) return "Need License";
			return HasNoUnit ? Get() : Get() + " " + SomeEnum.UnitToString(Unit);
		}
		/// <summary>
		/// The equipment the element was last linked with; null before.
		/// </summary>
		public Equipment Equip { get; private set; }

		public void LinkWithEquipment(Equipment equ)
		{
			if(equ==null)
				return;

			Equip = equ;

			// In the table before the saved value is restored: a setter may read its own element there (PLC names and expressions).
			equ.TableConfig.AddOrReplace(this);

			//this is used to recover settings from previous execs
			LoadFromEquConfig(equ);
		}

		/// <summary>
		/// Takes the element out of the equipment it was last linked with; its stored settings stay in the
		/// equipment's configuration (for a later link) unless removeInEquConfig is set.
		/// </summary>
		public void UnLinkFromEquipment(bool removeInEquConfig)
		{
			if (Equip == null) return;
			if (removeInEquConfig) UnLinkFromEquipment(Equip);
			else Equip.TableConfig.RemoveIfExist(this);
		}

		public void UnLinkFromEquipment(Equipment equ)
		{
			if(equ==null)
				return;

			equ.TableConfig.RemoveIfExist(this);
			
			// Also drops the saved settings for this id, so they are not restored again.
			equ.EquipmentConfig.TableConfigBase.RemoveIfExist(Id);
		}

		#endregion



		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                     string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                     string ahelp, string ahelpRange):  base(anid, aName)
		{
			InitConfig( anid,aName,agroup,  asubgroup,  aunit,  
			           ahelp,  ahelpRange);
			
			_get=gd;
			
			_set=sd;

			Help=ahelp;

			LinkWithEquipment(equipment);
		}

		/// <summary>
		/// Without help or without the help on the range.
		/// </summary>
		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                     string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                     string ahelp)
			: this(equipment, anid, aName, agroup, asubgroup, aunit, gd, sd, ahelp, "")
		{
		}

		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                     string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd)
			: this(equipment, anid, aName, agroup, asubgroup, aunit, gd, sd, "", "")
		{
		}
		
		
		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, 
		                      string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                      string ahelp, string ahelpRange):  base(anid, aName)
		{
			InitConfig( anid,aName,agroup,  asubgroup,  aunit,  
			           ahelp,  ahelpRange);
			
			_get=gd;
			
			_set=sd;
			
			Help=ahelp;

			linkableElements.Add(this);
		}

		public ElementConfig (Equipment equipment,  uint anid,  string aName, string agroup, string asubgroup, Unit aunit,  IEntryW iconfig, string ahelp)
			: this(equipment, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), ElementData.ToSomeEnumUnit(aunit), iconfig, ahelp)
		{
		}


		public ElementConfig (Equipment equipment,  uint anid,  string aName, string agroup, string asubgroup, Unit aunit,  MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange)
			: this(equipment, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), ElementData.ToSomeEnumUnit(aunit), gd, sd, ahelp, ahelpRange)
		{
		}

		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, string agroup, string asubgroup, Unit aunit,  MyGetDelegate gd, MySetDelegate sd, string ahelp, string ahelpRange = "")
			: this(linkableElements, anid, ElementData.Text(aName), ElementData.Text(agroup), ElementData.Text(asubgroup), ElementData.ToSomeEnumUnit(aunit), gd, sd, ahelp, ahelpRange)
		{
		}

		/// <summary>
		/// Forms without group and subgroup (LinkableNiMh): the element goes into the collection, which links it.
		/// </summary>
		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, SomeEnum.Unit aunit,  IEntryW iconfig, string ahelp = "")
			: this((Equipment)null, anid, aName, "", "", aunit, iconfig, ahelp)
		{
			linkableElements.Add(this);
		}

		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, string ahelp = "")
			: this(linkableElements, anid, aName, "", "", aunit, gd, sd, ahelp, "")
		{
		}



		#region complete

		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                          string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                          SomeEnum.ECType ecType,  string ahelp, string ahelpRange): this (equipment, anid, aName, 
		                          agroup, asubgroup, aunit,  gd, sd, 
		                          ahelp, ahelpRange)
		{
			MyECType=ecType;
		}
		
		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, 
		                      string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                      SomeEnum.ECType ecType,  string ahelp, string ahelpRange): this(linkableElements, anid, aName, 
		                      agroup, asubgroup, aunit,  gd, sd, 
		                      ahelp,  ahelpRange)
		{
			MyECType=ecType;
		}

		public void AddToCollection(CollectionOfElements<ElementConfig> list)
		{
			if(list!=null)
				list.Add(this);
		}
		#endregion

		
		#region licenses
		
		//to place a licence
		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                      string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                      string ahelp, string ahelpRange,  SomeEnum.ECType ecType, SomeEnum.LicOptions alic): this ((Equipment)null, anid, aName, 
		                      agroup, asubgroup, aunit,  gd, sd, 
		                      ahelp, ahelpRange)
		{
			MyECType=ecType;

			RequLic=alic;
			// Linked once the licence is known, so a restored value goes through its check.
			LinkWithEquipment(equipment);
		}		
		//to place a licence
		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                      string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                       string ahelp, string ahelpRange,  SomeEnum.LicOptions alic): this ((Equipment)null, anid, aName, 
		                      agroup, asubgroup, aunit,  gd, sd, 
		                       ahelp, ahelpRange)
		{

			RequLic=alic;
			LinkWithEquipment(equipment);
		}

		/// <summary>
		/// The same with the licence given as a Registration.LicInfo (SomeEnum.LicOptionsOf).
		/// </summary>
		public ElementConfig (Equipment equipment,  uint anid,  string aName, 
		                      string agroup, string asubgroup, SomeEnum.Unit aunit,  MyGetDelegate gd, MySetDelegate sd, 
		                       string ahelp, string ahelpRange,  LicInfo lic): this (equipment, anid, aName, 
		                      agroup, asubgroup, aunit,  gd, sd, 
		                       ahelp, ahelpRange, SomeEnum.LicOptionsOf(lic))
		{
		}

		public ElementConfig (Equipment equipment,  uint anid,  string aName, string agroup, string asubgroup, SomeEnum.Unit aunit,  IEntryW iconfig, string ahelp, LicInfo lic)
			: this((Equipment)null, anid, aName, agroup, asubgroup, aunit, iconfig, ahelp)
		{
			RequLic=SomeEnum.LicOptionsOf(lic);
			LinkWithEquipment(equipment);
		}

		/// <summary>
		/// The same with the licence given as a SomeEnum.LicOptions (a Features licence converts to it).
		/// </summary>
		public ElementConfig (Equipment equipment,  uint anid,  string aName, string agroup, string asubgroup, SomeEnum.Unit aunit,  IEntryW iconfig, string ahelp, SomeEnum.LicOptions alic)
			: this((Equipment)null, anid, aName, agroup, asubgroup, aunit, iconfig, ahelp)
		{
			RequLic=alic;
			LinkWithEquipment(equipment);
		}

		/// <summary>
		/// The same in a linkable collection (LinkableMqttAgent), which links it.
		/// </summary>
		public ElementConfig (LinkableElements linkableElements,  uint anid,  string aName, SomeEnum.Unit aunit,  IEntryW iconfig, string ahelp, LicInfo lic)
			: this((Equipment)null, anid, aName, "", "", aunit, iconfig, ahelp, lic)
		{
			linkableElements.Add(this);
		}
		#endregion

		
		public SomeEnum.SetValueCode Set(string str)
		{
			if(EntryConfig!=null)
			{
				if(SomeEnum.SetValueSuccess(EntryConfig.SetFromString(str)))
					return SomeEnum.SetValueCode.Ok;
				
				return SomeEnum.SetValueCode.InvalidData;
			}
			
			// With no entry and no setter, the element is read-only.
			return _set!=null? _set(str): SomeEnum.SetValueCode.ReadOnlyVariable;
		}
		
		
		public SomeEnum.SetValueCode SetLogged(string astring, Equipment anEqu)
		{
			// The old value is captured before Set so the log can show old -> new.
			string oldSt=this.Get();
			
			SomeEnum.SetValueCode sc=Set(astring );
			
			if(sc==SomeEnum.SetValueCode.Ok )
			{
				string newSt=this.Get();
				if(LogConfigurationChanges)
				{
					anEqu.AddEvent(new ElementEvent(anEqu.GetUniqueEventId(),  "Configuration Changed: "+Name+" ("+Id.ToString(CompasStaticVars.TheCultureInfo)+"): "+oldSt+" -> "+newSt, SomeEnum.SeverityType.None));
				}
				
				// Any successful change marks the configuration for saving, even when logging is
				// off.
				anEqu.CompasMonitoringGlobals.ConfigurationMustBeSaved=true;
			}
			
			
			return sc;
		}
		
		public SomeEnum.SetValueCode SetIfLicenceIsOkAndLog(string astring, Equipment anEqu, MyLicence myLicense)
		{
			// Elements with no required option can always be set. Otherwise the licence must hold
			// that option.
			if(RequLic!=SomeEnum.LicOptions.None)//if need some especific licences
			{
				if(myLicense.HasOption( RequLic) )
				{
					return (SetLogged(astring,  anEqu)  );
				}
				
				return SomeEnum.SetValueCode.NeedLicense ;
			}
			
			return SetLogged(astring,  anEqu);
		}
		
		public SomeEnum.SetValueCode SetIfLicenceIsOk(string astring, MyLicence myLicense)
		{
			if(RequLic!=SomeEnum.LicOptions.None)//if need some especific licences
			{
				if(myLicense.HasOption( RequLic) )
				{
					return Set(astring);
				}
				
				return SomeEnum.SetValueCode.NeedLicense ;
			}
			
			return Set(astring);
		}

		public SomeEnum.SetValueCode RestGet(string subElement, ref string value)
		{
			switch(subElement)
			{
				case "name":
					value=Name;
					break;
				case "group":
					value=Group;
					break;
				case "subgroup":
					value=Subgroup;
					break;
				case "unit":
					value=SomeEnum.UnitToString(Unit);
					break;
				case "value":
				// An empty sub-element means the value.
				case "":
					value=Get();
					break;
				default:
					return SomeEnum.SetValueCode.NotFound;
			}

			return SomeEnum.SetValueCode.Ok;
		}

		public SomeEnum.SetValueCode RestPut(string subElement,  string value, Equipment equ)
		{
			SomeEnum.SetValueCode sc=SomeEnum.SetValueCode.NotFound;
			
			switch(subElement)
			{
				case "name":
					Name=value;
					sc=SomeEnum.SetValueCode.Ok;
					break;
				case "group":
					Group=value;
					sc=SomeEnum.SetValueCode.Ok;
					break;
				case "subgroup":
					Subgroup=value;
					sc=SomeEnum.SetValueCode.Ok;
					break;
				case "value":
				case "":
					// Writing the value goes through the licence check and logging. Name, group
					// and subgroup do not.
					return SetIfLicenceIsOkAndLog(value, equ, equ.CompasMonitoringGlobals.MyLicense);
			}
			
			return sc;
		}



		public void ResetDefaultNameGroupSubGroup()
		{
			ResetDefaultName();
			ResetDefaultGroup();
			ResetDefaultSubGroup();
		}


		public void ResetDefaultName()
		{
			Name=NameDef;
		}
		public void ResetDefaultGroup()
		{
			Group=GroupDef;
		}
		public void ResetDefaultSubGroup()
		{
			Subgroup=SubGroupDef;
		}

		//Represents Name Group Subgroup value Control or Config elements
		public void AddXMLText(XmlWriter xmlWriter,  bool gethelp, bool getLicInfo)
		{
			// Disabled elements are left out of the XML entirely.
			if(Disabled)
				return;
			
			xmlWriter.WriteStartElement("config");

			xmlWriter.WriteStartAttribute("id");
			xmlWriter.WriteString(Id.ToString(CompasStaticVars.TheCultureInfo));
			xmlWriter.WriteEndAttribute();

			xmlWriter.WriteStartAttribute("name");
			xmlWriter.WriteString(Name);
			xmlWriter.WriteEndAttribute();

			if(!string.IsNullOrEmpty(Group))
			{
				xmlWriter.WriteStartAttribute("group");
				xmlWriter.WriteString(Group);
				xmlWriter.WriteEndAttribute();
			}
			
			if(!string.IsNullOrEmpty(Subgroup))
			{
				xmlWriter.WriteStartAttribute("subgroup");
				xmlWriter.WriteString(Subgroup);
				xmlWriter.WriteEndAttribute();
			}
			
			if(Unit!=SomeEnum.Unit.None)
			{
				xmlWriter.WriteStartAttribute("unit");
				xmlWriter.WriteString(SomeEnum.UnitToString(Unit));
				xmlWriter.WriteEndAttribute();
			}

			


			// Help and range are written only when help was set, and only if requested.
			if(_help!=null)
			{
				if(gethelp && _help!="")
				{
					xmlWriter.WriteStartAttribute("help");
					xmlWriter.WriteString(_help);
					xmlWriter.WriteEndAttribute();
				}

				if(gethelp && HelpRange!=null && HelpRange!="")
				{
					xmlWriter.WriteStartAttribute("range");
					xmlWriter.WriteString(HelpRange);
					xmlWriter.WriteEndAttribute();
				}
			}

			if(getLicInfo)
			{
				xmlWriter.WriteStartAttribute("license");
				xmlWriter.WriteString(SomeEnum.LicOptionsToString(RequLic));
				xmlWriter.WriteEndAttribute();
			}

			xmlWriter.WriteString(Get());
			xmlWriter.WriteEndElement();
		}
		
		#region IEntry implementations
		
		public string Key 
		{
			// For example, id 101 gives the key "config101".
			get{ return "config"+Id; }
		}
		
		public string ValueString
		{
			get{ return Get();}
		}
		
		
		public object Obj
		{
			get	
			{
				return Get();
			}
		}

		public EEntState EntState
		{
			get { return EEntState.Valid; }
		}
		#endregion
	}
}
