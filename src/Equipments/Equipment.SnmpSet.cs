using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;

using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
	{
	/// <summary>
	/// This is an abstract class that represents manageable equipments.
	/// </summary>
	public abstract partial class Equipment : IDevice
		{
		/// <summary>
		///  This method allows writing a given variable.
		///  To get access, the piloting device must be identified as SNMP_CONTROL.
		///  In other cases, the only authorized variables are usually configuration variables.
		/// </summary> 
		/// <returns>
		///  0 : No error
		///  2 : Bad OID.
		///  4 : The given variable is read-only.
		///  6 : Authorization not granted.
		/// 12 : The equipment concerned rejected the value or command.
		/// 13 : A license is needed.
		/// 16 : The action was carried out but an error was returned.
		///</returns>
		public int SNMPSet(string oid, string value, int authID)
			{
			int i;
			// The relative part left after removing this equipment's prefix is parsed arc by arc;
			// a non-numeric or negative arc makes uint.Parse throw rather than return 2, and an
			// empty remainder yields a single empty arc that also throws.
			string[] ArrayOid = oid.Remove(0, SNMPRelOid.Length).Split('.');
			uint[] IntOidArray = new uint[ArrayOid.Length];
			for(i=0;i<IntOidArray.Length;i++)
				IntOidArray[i]=uint.Parse(ArrayOid[i]);

			if (IntOidArray.Length>1) // Not just equipment's root oid asked
				{
				// Arcs 1 to 16 (this equipment's own tables, controls included) need write rights,
				// so an unauthorised caller gets 6 even for a config write; higher arcs go on to the
				// sub-equipment, which checks its own.
				if (IntOidArray[0]<=16 && !IsWriteAllowed(authID))
					{ 
					return 6; // Not allowed to set anything but configuration variables
					}
				switch(IntOidArray[0])
					{
					case 1: // General informations
						if(IntOidArray[1]==0)
							{ // not writable any way
							return 4; // no acccess
							}
						break;
					case 10: // description
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of description view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be description table
							// Row index is one-based: row 3 maps to List[2], so 0 and anything
							// past Count fall through to the sub-equipment relay and usually end
							// as 2.
							if(IntOidArray[4]>0 && IntOidArray[4]<=TableDescription.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Name
									return 4; // Same as above; variable name is read-only
									}
								else if(IntOidArray[3]==3)
									{ // state
									// Any result other than the three handled falls out of the
									// switch and ends as 2, not 12.
									SomeEnum.SetValueCode ret=TableDescription.List[(int)(IntOidArray[4]-1)].SetIfLicenceIsOk(value,CompasMonitoringGlobals.MyLicense);
									if(ret==SomeEnum.SetValueCode.Ok)
										{
										return 0;
										}
									if(ret==SomeEnum.SetValueCode.NeedLicense)
										{
										return 13; // no license
										}
									if(ret==SomeEnum.SetValueCode.ReadOnlyVariable)
										{
										return 4; // no acccess
										}
									}
								}
							}
						else if(IntOidArray.Length==4 && IntOidArray[3]==0)
							{ // This must be description nested scalar
							// Nested scalars are looked up by variable id in the third arc, not by
							// row position, so gaps in ids are fine here.
							if (TableDescription.Contains(IntOidArray[2]))
								{
								SomeEnum.SetValueCode ret=TableDescription[IntOidArray[2]].SetIfLicenceIsOk(value,CompasMonitoringGlobals.MyLicense);
								if(ret==SomeEnum.SetValueCode.Ok)
									{
									return 0;
									}
								if(ret==SomeEnum.SetValueCode.NeedLicense)
									{
									return 13; // no license
									}
								if(ret==SomeEnum.SetValueCode.ReadOnlyVariable)
									{
									return 4; // no acccess
									}
								}
							}
						break;
					case 11: // Alarm
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of alarm view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be alarm table
							if(IntOidArray[4]>0 && IntOidArray[4]<=TableAlarm.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Name
									return 4; // Same as above; variable name is read-only
									}
								else if(IntOidArray[3]==3)
									{ // state
									return 4; // Same as above; alarm status is read-only
									}
								else if(IntOidArray[3]==4)
									{ // weight
									return 4; // Same as above; alarm weight is read-only
									}
								else if(IntOidArray[3]==5)
									{ // Message
									return 4; // Same as above; alarm message is read-only
									}
								else if(IntOidArray[3]==6)
									{ // Status OPC
									return 4; // Same as above; alarm status OPC is read-only
									}
								}
							}
						break;
					case 12: // Event
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of alarm view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be event table
							if(IntOidArray[4]>0 && IntOidArray[4]<=TableEvent.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Date Time
									return 4; // Same as above; Date Time is read-only
									}
								else if(IntOidArray[3]==3)
									{ // state
									return 4; // Same as above; event status is read-only
									}
								else if(IntOidArray[3]==4)
									{ // Message
									return 4; // Same as above; event message is read-only
									}
								}
							}
						break;
					case 13: // Data
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of Data view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be data table
							if(IntOidArray[4]>0 && IntOidArray[4]<=TableData.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Name
									return 4; // Same as above; variable name is read-only
									}
								else if(IntOidArray[3]==3)
									{ // value
									return 4; // Same as above; variable values are read-only
									}
								}
							}
					break;
					case 15: // Config
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of Config view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be config table
							if (IntOidArray[4]>0 && IntOidArray[4]<=TableConfig.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Name
									return 4; // Same as above; variable name is read-only
									}
								else if(IntOidArray[3]==3)
									{ // state value
									// Config writes go through the logging variant with this
									// equipment as owner; every failure except a missing licence
									// is reported as 12.
									SomeEnum.SetValueCode ret=TableConfig.List[(int)(IntOidArray[4]-1)].SetIfLicenceIsOkAndLog(value,this,CompasMonitoringGlobals.MyLicense);
									if(ret==SomeEnum.SetValueCode.Ok)
										{
										return 0;
										}
									if(ret==SomeEnum.SetValueCode.NeedLicense)
										{
										return 13; // no license
										}
									return 12; // rejected
									}
								}
							}
						else if(IntOidArray.Length==4 && IntOidArray[3]==0)
							{ // This must be config nested scalar
							if (TableConfig.Contains(IntOidArray[2]))
								{
								SomeEnum.SetValueCode ret=TableConfig[IntOidArray[2]].SetIfLicenceIsOkAndLog(value,this,CompasMonitoringGlobals.MyLicense);
								if(ret==SomeEnum.SetValueCode.Ok)
									{
									return 0;
									}
								if(ret==SomeEnum.SetValueCode.NeedLicense)
									{
									return 13; // no license
									}
								return 12; // rejected
								}
							}
						break;
					case 16: // Control
						if(IntOidArray.Length==3)
							{ // This must be the version (alias inhibition timer of control view)
							if(IntOidArray[1]==1 && IntOidArray[2]==0)
								{ // No way
								return 4; // no acccess
								}
							}
						else if(IntOidArray.Length==5)
							{ // This must be control table
							if(IntOidArray[4]>0 && IntOidArray[4]<=TableControl.Count &&
									IntOidArray[1]==2 && IntOidArray[2]==1)
								{ // column definitions are OeS OK
								if(IntOidArray[3]==1)
									{ // this is a table index
									return 4; // No way tampering with the index!
									}
								else if(IntOidArray[3]==2)
									{ // Name
									return 4; // Same as above; variable name is read-only
									}
								else if(IntOidArray[3]==3)
									{ // button set value
									// Commands execute rather than store, so AccessDenied and
									// ReadOnlyVariable map to 16 (action ran but reported an
									// error) and any other code counts as success.
									SomeEnum.SetValueCode ret=TableControl.List[((int)IntOidArray[4]-1)].ExecuteIfLicenceIsOk(value,CompasMonitoringGlobals.MyLicense);
									if(ret==SomeEnum.SetValueCode.NeedLicense)
										{
										return 13; // no license
										}
									if(ret==SomeEnum.SetValueCode.BadArgument)
										{
										return 12; // rejected
										}
									if(ret==SomeEnum.SetValueCode.AccessDenied || ret==SomeEnum.SetValueCode.ReadOnlyVariable)
										{
										return 16;
										}
									return 0; // the rest is OK, do no return the value
									}
								}
							}
						else if(IntOidArray.Length==4 && IntOidArray[3]==0)
							{ // This must be control nested scalar
							if (TableControl.Contains(IntOidArray[2]))
								{
								SomeEnum.SetValueCode ret=TableControl[IntOidArray[2]].ExecuteIfLicenceIsOk(value,CompasMonitoringGlobals.MyLicense);
								if(ret==SomeEnum.SetValueCode.NeedLicense)
									{
									return 13; // no license
									}
								if(ret==SomeEnum.SetValueCode.BadArgument)
									{
									return 12; // rejected
									}
								if(ret==SomeEnum.SetValueCode.AccessDenied || ret==SomeEnum.SetValueCode.ReadOnlyVariable)
									{
									return 16;
									}
								return 0; // the rest is OK, do no return the value
								}
							}
						break;
					case 14:
						break;
					default:
						break;
					}

				// Reached when no table branch returned, including arc 14 and unknown arcs; the
				// first sub-equipment whose prefix matches the full oid takes the whole request,
				// and its result is returned unchanged.
				Int32 relayError;
				for(int sub=0; sub<this.ListOfSubEquipment.Count; sub++)
					{
					// Only sub-equipments below level 4 are relayed to; deeper ones are left to
					// their own parent chain.
					if(oid.StartsWith(this.ListOfSubEquipment[sub].SNMPRelOid)
						&& this.ListOfSubEquipment[sub].MyLevel<4)
						{
						relayError=this.ListOfSubEquipment[sub].SNMPSet(oid,value,authID);
						return relayError;
						}
					}
				}
			return (2); // Bad OID
			}

		/// <summary>
		/// This returns an aliased and shortened string.
		/// </summary> 
		/// <returns>.
		/// </returns>
		private string SnmpCleanAndShortName(string str)
			{
			// Replacements run in this order on whole substrings, so a longer word must be listed
			// before any shorter word it contains. Example: "Digital Output-Relay" gives
			// "DigOutRel". Separators are stripped last so they do not split the words above.
			return str
			.Replace("Digital", "Dig")
			.Replace("Output", "Out")
			.Replace("Relay", "Rel")
			.Replace("Condition", "Cond")
			.Replace("Temperature", "Temp")
			.Replace("Maximum", "Max")
			.Replace("Minimum", "Min")
			.Replace("Positive", "Pos")
			.Replace("Negative", "Neg")
			.Replace("Primary", "Prim")
			.Replace("Secondary", "Sec")
			.Replace("Regulation", "Reg")
			.Replace("Configuration", "Conf")
			.Replace("Failure", "Fail")
			.Replace("Battery", "Bat")
			.Replace("Requested", "Requ")
			.Replace("Pointer", "Ptr")
			.Replace("Variable", "Var")
			.Replace("-", "")
			.Replace(" ", "")
			.Replace(":", "")
			.Replace("@", "a");
			}

		/// <summary>
		/// This computes a bit vector from the alarm table.
		/// </summary> 
		/// <returns>.
		/// </returns>
		public string GetSNMPAlarmBitVector()
			{
			int NumberOfBytes;
			if(this.TableAlarm.Count==0)
				{
				NumberOfBytes = 1;
				}
			else
				{
				// Sized from the id of the last row, which assumes rows are sorted by id. Example:
				// last id 17 gives 17/8+1 = 3 bytes, enough for bits 0 to 23.
				NumberOfBytes = (Int32)this.TableAlarm[this.TableAlarm.Count-1].Id/8+1;
				}
			byte[] BitVector=new byte[NumberOfBytes]; // need enough for all the alarm config

			for(int ial=0; ial<this.TableAlarm.Count; ial++)
				{
				// Ids are one-based, so id 1 becomes bit 0; an id of 0 would give index -1 and
				// fail.
				int index = (Int32)this.TableAlarm[ial].Id-1;
				if(this.TableAlarm[ial].IsOn)
					{
					// Bits are packed most significant first: index 10 sets byte 1, mask 1<<5 =
					// 0x20. Adding instead of or-ing assumes each id appears only once.
					BitVector[index/8] += (byte)((int)1<<(7-(index%8)));
					}
				}
			// Bytes are turned into text with the system's default code page, so the result
			// depends on the machine's locale.
			return Encoding.Default.GetString(BitVector,0,BitVector.Length);
			}
		}
	}
