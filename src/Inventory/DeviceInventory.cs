using ZalmeMex.Features.Inventory;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Equipments.Parts;
using ZalmeMex.Inventory.Physical;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Devices.Ethernet.Telletia;
using ZalmeMex.SnmpDevices;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Features.Platform;
using DeviceInfoEquipment = ZalmeMex.EquipmentBase.DeviceInfoEquipment;

namespace ZalmeMex.Inventory
{
	public class DeviceInventory
	{
		public CompasGlobals CompasMonitoringGlobals;

		//variables
		public Dictionary<string, uint> LastTypedUids = new Dictionary<string, uint>();
		public CollectionDevices Devices = new CollectionDevices();
		public CollectionDeviceInfo DevicesInfoSaved = new CollectionDeviceInfo();
		public Dictionary<uint, CanOpenNode> DicoCanOpenNode = new Dictionary<uint, CanOpenNode>();
		public Dictionary<uint, Equipment> DicoEquipments = new Dictionary<uint, Equipment>();
		public ZalmeMex.Inventory.Physical.ChassisCollection m_ChassisCollection = new ChassisCollection();
		public Dictionary<uint, NodeMcu> DicoNodeMCU = new Dictionary<uint, NodeMcu>();
		public Dictionary<uint, NodeLvd> DicoNodeLVDs = new Dictionary<uint, NodeLvd>();
		/// <summary>
		/// The same LVD nodes by CAN node id (ProxyDcSystemCar), rebuilt with the dictionaries.
		/// </summary>
		public NodeLvdsByNodeId DicoNodeLvDs = new NodeLvdsByNodeId();
		public Dictionary<uint, SnmpDevice> DicoSnmpDevice = new Dictionary<uint, SnmpDevice>();
		public Dictionary<uint, Rs485ModbusDevice> DicoRs485ModbusDevice = new Dictionary<uint, Rs485ModbusDevice>();
		public Dictionary<uint, NodeCentral> DicoNodeCentral = new Dictionary<uint, NodeCentral>();
		public Dictionary<uint, NodeT2S> DicoNodeT2S = new Dictionary<uint, NodeT2S>();
		public Dictionary<uint, NodeExtension8R8D> DicoNodeAdioExtension = new Dictionary<uint, NodeExtension8R8D>();
		public SystemDefinition MySystemDefinition;
		/// <summary>
		/// The 1-Wire controller, made by the slow pass (CxcHpThreads) once its adapter's port is found.
		/// </summary>
		public ZalmeMex.OneWire.OneWireController OneWireController;
		/// <summary>
		/// The DPC system of the CAN bus (its rectifiers and MPPTs, listed by the CAN devices page); nothing of
		/// this version makes one, so it stays null.
		/// </summary>
		public ZalmeMex.Dpc.DpcSystem dpcSystem;

		public string Rs485ExtensionsConfig = "";
		Dictionary<byte, Rs485DevConf> _listRs485Devs = new Dictionary<byte, Rs485DevConf>();

		public DeviceInventory(CompasGlobals compasMonitoringGlobals)
		{
			CompasMonitoringGlobals = compasMonitoringGlobals;
			MySystemDefinition = new SystemDefinition(CompasMonitoringGlobals);
		}
		/// <summary>
		/// Replaces an equipment with the same tag, id and parent index by equNew, and otherwise
		/// adds equNew under its parent. equNew.ParentEquipment must be non-null when any equipment
		/// in DicoEquipments has a parent, because the comparison reads its index.
		/// </summary>
		public void AddOrReplaceWithRealEquipment(Equipment equNew)
		{
			Equipment wrongEqu = null;
			foreach (Equipment equ in DicoEquipments.Values)
			{
				if (equ.StdInfo.TagName == equNew.StdInfo.TagName && 
						equ.Id == equNew.Id &&
						equ.ParentEquipment != null && 
						equ.ParentEquipment.Info.Index == equNew.ParentEquipment.Info.Index)
				{
					wrongEqu = equ;
					break;
				}
			}
			if (wrongEqu != null)
			{
				uint realIndex = wrongEqu.Info.Index;

				Devices.Remove(wrongEqu);
				equNew.ParentEquipment.ListOfSubEquipment.Remove(wrongEqu);

				Devices.Add(equNew);
				equNew.ParentEquipment.ListOfSubEquipment.Add(equNew);
				equNew.ParentEquipment.ExecuteOnSubEquipmentListChanged();
			}
			else if (equNew.ParentEquipment != null)
			{
				equNew.ParentEquipment.AddSubEquipment(equNew);
			}
			Manage(equNew as IDevice);
		}
		public void AddPart(Part newPart)
		{
			Devices.Add(newPart);
			Manage(newPart);
		}

		/// <summary>
		/// Returns the next index for a type prefix, starting at 1 for an unknown prefix. Example:
		/// three calls with the same prefix return 1, 2 and 3; a later EnsureIndexIsAtLeast with 10
		/// makes the next call return 11.
		/// </summary>
		public uint GetTypedUid(string typedType)
		{
			uint returnUint;
			lock (LastTypedUids)
			{
				if (LastTypedUids.ContainsKey(typedType))
				{
					LastTypedUids[typedType]++;
				}
				else
				{
					LastTypedUids.Add(typedType, 1);
				}
				returnUint = LastTypedUids[typedType];
			}
			return returnUint;
		}

		/// <summary>
		/// Gives a device info with no index yet (0) the next index of its type; a given index is kept
		/// and the type's counter raised to it.
		/// </summary>
		public void AssignDeviceIndex(DeviceInfo deviceInfo)
		{
			if (deviceInfo.Index == 0)
			{
				deviceInfo.Index = GetTypedUid(deviceInfo.TypePrefix);
			}
			else
			{
				EnsureIndexIsAtLeast(deviceInfo.TypePrefix, deviceInfo.Index);
			}
		}

		public void GetTypedUid(IDevice device)
		{
			device.Info.Index = GetTypedUid(device.Info.TypePrefix);
		}

		/// <summary>
		/// Only raises the counter and never lowers it; an unknown prefix starts at the given
		/// value.
		/// </summary>
		public void EnsureIndexIsAtLeast(string typedType, uint value)
		{
			lock (LastTypedUids)
			{
				if (LastTypedUids.ContainsKey(typedType))
				{
					if (LastTypedUids[typedType] < value)
					{
						LastTypedUids[typedType] = value;
					}
				}
				else
				{
					LastTypedUids.Add(typedType, value);
				}
			}
		}

		public Equipment GetEquipmentByIndex(uint parentIndex, string tag, uint id)
		{
			if (DicoEquipments.ContainsKey(parentIndex))
			{
				return GetEquipmentByIndex(DicoEquipments[parentIndex], tag, id);
			}
			// When parentIndex is unknown, the search falls back to any equipment with this tag
			// and id.
			return GetEquipmentByIndex( null,  tag,  id);
		}

		/// <summary>
		/// With a null parent, the first equipment matching tag and id is returned, whatever its
		/// parent. Otherwise the match must have a parent with the same index.
		/// </summary>
		public Equipment GetEquipmentByIndex(Equipment parent, string tag, uint id)
		{
			foreach (Equipment equ in DicoEquipments.Values)
			{
				if ((equ.StdInfo.TagName == tag) && (equ.Id == id))
				{
					if (parent == null)//parent = null, find the root equ
					{
						return equ;
					}
					else if (equ.ParentEquipment != null)
					{
						if (equ.ParentEquipment.Info.Index == parent.Info.Index)
						{
							return equ;
						}
					}
				}
			}
			return null;
		}

		#region Inventory Saving
		#region Inventory Loading
		/// <summary>
		/// True once devices.xml was found at load (InventoryMgr's name, read by the newer DC system proxies).
		/// </summary>
		public bool XmlInventoryLoaded { get; private set; }

		public bool LoadInventory()
		{
			string file = CompasStaticVars.FlashPath + @"\User\devices.xml";
			try
			{
				//Charger l'xml
				//toutes les caracteristiques de l'objet devices
				//en premier, les equipements
				if (File.Exists(file))
				{
					// Set before parsing: a file that exists counts as loaded even if it fails to parse.
					XmlInventoryLoaded = true;
					XmlReaderSettings xSettings = new XmlReaderSettings();
					// Fragment conformance lets the reader accept the file even without a single
					// document root.
					xSettings.ConformanceLevel = ConformanceLevel.Fragment;
					xSettings.IgnoreWhitespace = true;
					xSettings.IgnoreComments = true;
					xSettings.CloseInput = true;
					XmlReader tableReader = XmlReader.Create(File.OpenRead(file), xSettings);

					// The RS485 Modbus devices (meters) first, before the energy system is made: its RS485 configuration
					// (setting 150), restored then, finds them by address rather than making them again.
          while (tableReader.ReadToFollowing(DeviceInfoRs485.Prefix))
					{
            DeviceInfoRs485 devRs485 = new DeviceInfoRs485();
						if (devRs485.LoadSpecificInfoFromXmlNode(tableReader))
						{
							DevicesInfoSaved.Add(devRs485);
							EnsureIndexIsAtLeast(devRs485.TypePrefix, devRs485.Index);
							Manage(devRs485.GetCorrespondingDevice(CompasMonitoringGlobals));
						}
					}
					tableReader.Close();
					tableReader = XmlReader.Create(File.OpenRead(file), xSettings);

					// Premier passage, on lit DeviceInfoEquipment
          while (tableReader.ReadToFollowing(DeviceInfoEquipment.Prefix))
					{
             DeviceInfoEquipment devEquConf = new DeviceInfoEquipment();
						if (devEquConf.LoadSpecificInfoFromXMLNode(tableReader))
						{
              DevicesInfoSaved.Add(devEquConf);

              Equipment equConf = Equipment.CreateOrGetEqu(CompasMonitoringGlobals, devEquConf);
              // Loaded equipments start out absent; they become present only when a real device is
              // linked to them again.
              equConf.Present = false;
              equConf.Status = ZalmeMex.Elements.SomeEnum.Status.Absent;

              // Raises the per-prefix counter to the saved index, so that later calls to
              // GetTypedUid never hand out an index already used by a loaded equipment.
              EnsureIndexIsAtLeast(devEquConf.TypePrefix, devEquConf.Index);
						}
					}

					tableReader.Close();
					//Deuxieme passage, on lit les DeviceInfoCanOpenNode
					tableReader = XmlReader.Create(File.OpenRead(file), xSettings);
          while (tableReader.ReadToFollowing(DeviceInfoCanOpenNode.Prefix))
					{
            DeviceInfoCanOpenNode devCanOpenNode = new DeviceInfoCanOpenNode();
						if (devCanOpenNode.LoadSpecificInfoFromXMLNode(tableReader))
						{
              DevicesInfoSaved.Add(devCanOpenNode);

							CanOpenNode nodeConf = devCanOpenNode.GetNodeFromDeviceInfo(CompasMonitoringGlobals);

              Manage(nodeConf);
						}
					}

					tableReader.Close();
					//Troisieme passage, on lit les DeviceInfoSNMP
					tableReader = XmlReader.Create(File.OpenRead(file), xSettings);
          while (tableReader.ReadToFollowing(DeviceInfoSNMP.Prefix))
					{
            DeviceInfoSNMP devSnmp = new DeviceInfoSNMP();
						if (devSnmp.LoadSpecificInfoFromXMLNode(tableReader))
						{
							// On ajoute le device info à la liste des devices info
							DevicesInfoSaved.Add(devSnmp);

							// On crée / charge les infos spécifiques et on ajoute le device 
							// à l'inventaire.
							SnmpDevice snmpDevice = devSnmp.GetCorrespondingDevice(CompasMonitoringGlobals);

							Manage(snmpDevice);
						}
					}


					// Dernier passage, on lit DeviceInfoPart
					var partFactory = new PartFactory(CompasMonitoringGlobals, CompasMonitoringGlobals.Parts);
					tableReader.Close();
			    tableReader = XmlReader.Create(File.OpenRead(file), xSettings);
          while (tableReader.ReadToFollowing(DeviceInfoPart.Prefix))
          {
            var devPart = new DeviceInfoPart();
            if (devPart.LoadSpecificInfoFromXMLNode(tableReader))
            {
              DevicesInfoSaved.Add(devPart);
              partFactory.AddNewPart(devPart); // Création de la part depuis les infos
            }
          }
					tableReader.Close();
				}
				// Runs whether or not the file exists, so Site and EnergySystem1 are created on a
				// first start too.
				InitDefaultIfNoInventory();
				return true;
			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				// Even after a failed load the root objects are still created, so the rest of the
				// code can rely on Site and EnergySystem1 being non-null.
				InitDefaultIfNoInventory();
				return false;
			}
		}

		public void InitDefaultIfNoInventory()
		{
			//Creer les objets racines principaux s'ils n'existent pas deja
			if (CompasMonitoringGlobals.Site == null)
			{
				CompasMonitoringGlobals.Site = Site.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, null, 1, 0);
			}
			if ((CompasStaticVars.CompasMode == CompasMode.PcEmulator) || (CompasStaticVars.CompasMode == CompasMode.CfEmulator))
			{
				if (CompasMonitoringGlobals.Site.EquNodeEmulator == null)
				{
					CompasMonitoringGlobals.Site.EquNodeEmulator = EquipmentNodeEmulator.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, 1, 0);
				}
			}
			if (CompasMonitoringGlobals.Site.EnergySystem1 == null)
			{
				CompasMonitoringGlobals.Site.EnergySystem1 = EnergySystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, 1, 0);
			}
		}
		#endregion


		#region Inventory Saving
		/// <summary>
		/// The document is first written in memory and then saved as a whole to flash, so an
		/// exception while writing XML never leaves a half-written devices.xml.
		/// </summary>
		public bool SaveInventory()
		{
			//Devices
			MemoryStream stream = new MemoryStream();
			XmlTextWriter xmlwriter = new XmlTextWriter(stream, Encoding.UTF8);
			xmlwriter.Formatting = Formatting.Indented;
			xmlwriter.WriteStartDocument(true);

			#region Un tableau contenant tous les devices
			AddXmlOfDevices(xmlwriter);
			#endregion

			//on ferme le XmlWriter
			xmlwriter.WriteEndDocument();
			xmlwriter.Flush();
			xmlwriter.Close();

			//on l'ecrit sur la carte.
			try
			{
				CompasMonitoringGlobals.XMLGenerator.SaveMemoryStream(stream, CompasStaticVars.FlashPath + @"\User\devices.xml");
				return true;
			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
				return false;
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// Adds or re-adds a device under its key. The equipment that was linked to the previous
		/// device with that key is told about the new one, so the link carries over. The type
		/// dictionaries are rebuilt afterwards, outside the lock.
		/// </summary>
		public void Manage(IDevice device)
		{
			if (device == null)
				return;

			Equipment device_oldLinkedToEqu = null;

			lock (Devices)
			{
				//s'il etait deja present
				if (Devices.Contains(device.Info.Key))
				{
					//desassociation
					device_oldLinkedToEqu = Devices[device.Info.Key].EquipmentSimpleLink;

					//on le leve
					Devices.Remove(device.Info.Key);
				}

				//ajout
				//premiere version du flux => tous les items avec un element graphique auront TypeShortName commencant par EMU
				//il y a aura des items avec element graphique supplementaire pour la scada
				if (!device.Info.TypePrefix.StartsWith("EMU"))
				{
					Devices.Add(device);

					if (device_oldLinkedToEqu != null)
						device_oldLinkedToEqu.NotifyNewIDevice(device);
				}
			}
			RefreshDictionnaries();

			//on s'autotrie - ce n'est pas completement inutile
			Devices.Sort();
		}

		public void NotifyInventoryOfEquipmentRemoval(IDevice dev)
		{
			// Normalement cette fonction ne devrait pas être appelée autrement que par
			// un équipement quand il se fait supprimer afin de lui permettre de se retirer
			// lui-même de l'inventaire.

      if (dev is Equipment)
				Remove(dev);
		}

		/// <summary>
		/// Removes the device and clears every EquipmentSimpleLink that pointed to it when it is an
		/// equipment, so no device keeps a link to a removed equipment. A device whose key is
		/// absent leaves the collection unchanged, but the dictionaries are still rebuilt.
		/// </summary>
		public void Remove(IDevice removedDevice)
		{
			Equipment device_oldLinkedToEqu;
			Equipment equ;

			lock (Devices)
			{
				if (Devices.Contains(removedDevice.Info.Key))
				{
					Devices.Remove(removedDevice.Info.Key);

					if (removedDevice.EquipmentSimpleLink != null)
					{
						device_oldLinkedToEqu = removedDevice.EquipmentSimpleLink;
						device_oldLinkedToEqu.NotifyRemovalOfIDevice(removedDevice);
					}

					equ = removedDevice as Equipment;

					if (equ != null)
					{
						foreach (IDevice dev in Devices)
						{
							if (dev.EquipmentSimpleLink == equ)
							{
								dev.EquipmentSimpleLink = null;
							}
						}
					}
				}
			}

			RefreshDictionnaries();

			//on s'autotrie - ce n'est pas completement inutile
			Devices.Sort();
		}

		public void RefreshDictionnaries()
		{
			UpdateDicoOfType(ref DicoCanOpenNode);
			UpdateDicoOfType(ref DicoNodeMCU);
			UpdateDicoOfType(ref DicoNodeCentral);
			UpdateDicoOfType(ref DicoNodeT2S);
			UpdateDicoOfType(ref DicoRs485ModbusDevice);
			UpdateDicoOfType(ref DicoSnmpDevice);
			UpdateDicoOfType(ref DicoEquipments);
			UpdateDicoOfType(ref DicoNodeAdioExtension);
			UpdateDicoOfType(ref DicoNodeLVDs);
			NodeLvdsByNodeId lvdsByNodeId = new NodeLvdsByNodeId();
			foreach (NodeLvd lvd in DicoNodeLVDs.Values)
			{
				if (!lvdsByNodeId.Contains(lvd.MyNodeId))
					lvdsByNodeId.Add(lvd);
			}
			DicoNodeLvDs = lvdsByNodeId;
		}

		/// <summary>
		/// Rebuilds the dictionary from Devices, keyed by Info.Index, and keeps exact types and
		/// subclasses of T. The ref lets the caller's field point to the new dictionary. A
		/// duplicate index throws on Add and is swallowed, so only the first device with that index
		/// is kept.
		/// </summary>
		public void UpdateDicoOfType<T>(ref Dictionary<uint, T> dicoToUpdate)
		{
			// A null dictionary is left null and never filled.
			if (dicoToUpdate == null)
				return;

			dicoToUpdate = new Dictionary<uint, T>();

			Type refType;
			foreach (IDevice dev in this.Devices)
			{
				try
				{
					refType = typeof(T);
					if ((dev.GetType() == refType) || dev.GetType().IsSubclassOf(refType))
					{
						dicoToUpdate.Add(dev.Info.Index, (T)(object)dev);
					}
				}
				catch (Exception ex)
				{
					GC.KeepAlive(ex);
				}
			}
		}

		/// <summary>
		/// Links every unlinked device to an equipment. The equipment index saved in the device
		/// info is tried first, then the default rules for each type. With CheckForAvailable set,
		/// CanOpen nodes that are not available are skipped.
		/// </summary>
		public void ManageUnlinkNodes(bool CheckForAvailable)
		{
			try
			{
				//canopen
				if (DicoCanOpenNode.Count > 0)
				{
					foreach (CanOpenNode node in DicoCanOpenNode.Values)
					{
						if (node.EquipmentSimpleLink != null)
							continue;
						if ((!node.IsAvailable) && CheckForAvailable)
							continue;

						bool founded = false;
						if (node.InfoCO.EquIndex != 0)
						{
							if (DicoEquipments.ContainsKey( node.InfoCO.EquIndex ))
							{
								Equipment equEnc;
								DicoEquipments.TryGetValue( node.InfoCO.EquIndex, out equEnc);
								if (equEnc != null)
								{
									if (equEnc.NotifyNewIDevice( node ))
									{
										founded = true;
									}
								}
							}
						}
						if (!founded)
						{
							if (node.MyCanOpenNodeType == CanOpenNodeType.Extensions)
							{
								ManageNodeExtension( node );
							}
							else if (node.GetType() == typeof(NodeRectifierCar))
							{
								ManageNode( node as NodeRectifierCar );
							}
							else if(node.GetType() == typeof(NodeRectifierCordex))
							{
								ManageNode(node as NodeRectifierCordex);
							}
							else if(node.GetType() == typeof(NodeConverterCordex))
							{
								ManageNode(node as NodeConverterCordex);
							}
							else if(node.GetType() == typeof(NodeMcu))
							{
								ManageNode(node as NodeMcu);
							}
							else if(node.GetType() == typeof(NodeCentral))
							{
								ManageNodeCentral(node as NodeCentral);
							}
							else if(node.GetType() == typeof(NodeT2S))
							{
								ManageNodeT2S(node as NodeT2S);
							}
							else if(node.GetType() == typeof(NodeExtension8R8D))
							{
								ManageNodeExtension8R8D(node as NodeExtension8R8D);
							}
							else if(node.GetType() == typeof(NodeExtensionShuntMux))
							{
								ManageNodeExtensionShuntMux(node as NodeExtensionShuntMux);
							}
						}

					}
				}
				//modbus
				if (DicoRs485ModbusDevice.Count > 0)
				{
          foreach (Rs485ModbusDevice dev in DicoRs485ModbusDevice.Values)
					{
						if (dev.EquipmentSimpleLink != null)
							continue;

						bool founded = false;
						if (!string.IsNullOrEmpty(dev.InfoRs485.EquPath))
						{
							{
                Equipment equEnc = CompasMonitoringGlobals.Site.GetEquipment(dev.InfoRs485.EquPath);
								if (equEnc != null)
								{
									if (equEnc.NotifyNewIDevice(dev))
									{
										founded = true;
									}
								}
							}
						}

                        // When the modbus fallback to EnergySystem1 is accepted, the loop ends, so
                        // at most one unlinked device is placed this way per call.
                        if (!founded && CompasMonitoringGlobals.Site.EnergySystem1 !=null)
                        {
                            if (CompasMonitoringGlobals.Site.EnergySystem1.NotifyNewIDevice(dev))
                            {
                                break;
                            }
                        }
					}
				}

				//snmp
			   if (DicoSnmpDevice.Count > 0)
         {
           foreach (SnmpDevice device in DicoSnmpDevice.Values)
					{
						if (device.EquipmentSimpleLink != null)
							continue;

						bool founded = false;
						if (device.DeviceInfoSnmp.EquIndex != 0)
						{
							if (device.DeviceInfoSnmp.EquIndex != 0)
							{
                if (DicoEquipments.ContainsKey(device.DeviceInfoSnmp.EquIndex))
                {
                  Equipment equEnc;
                  DicoEquipments.TryGetValue(device.DeviceInfoSnmp.EquIndex, out equEnc);
                  if (equEnc != null)
                  {
                    if (equEnc.NotifyNewIDevice(device))
                    {
                      founded = true;
                    }
                  }
								}
							}
						}

						if (!founded)
						{
							if (device is SnmpDeviceCxcForSite)
							{
								SnmpDeviceCxcForSite snmpSite = device as SnmpDeviceCxcForSite;
								// Each unlinked site proxy gets a monitored site at the first free
								// index. The loop stops after one is linked.
								uint clientIndex = Equipment.GetFreeTypedEquipmentIDInCollection<Site>(CompasMonitoringGlobals.Site.DicoMonitoredSites);
								Site site = Site.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, clientIndex, 0);
								if (site.Proxy == null)
								{
									site.NotifyNewIDevice(snmpSite);
									break;
								}
							}
							else if (device is SnmpDeviceCXCForDCSystem)
							{
								SnmpDeviceCXCForDCSystem snmpDCSyst = device as SnmpDeviceCXCForDCSystem;

								//s'il y a un site
								foreach (Site site in CompasMonitoringGlobals.Site.DicoMonitoredSites.Values)
								{
									if (site.ProxyCXC != null)
									{
										if (site.EnergySystem1 == null)
											EnergySystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, site, 1, 0);

										//qui ne sont pas deja reconnus
										if ((site.EnergySystem1 != null) && (site.EnergySystem1.DicoDCSystems.Count == 0))
										{
											DcSystem dcSyst = DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, site.EnergySystem1, 1, 0);

											if (dcSyst.Proxy == null)
											{
												dcSyst.NotifyNewIDevice(snmpDCSyst);
												break;
											}
										}
									}
								}
							}
							else if (device is SnmpDeviceCXCForInverterSystem)
							{
								SnmpDeviceCXCForInverterSystem snmpSyst = device as SnmpDeviceCXCForInverterSystem;

								// s'il y a un site
								foreach (Site site in CompasMonitoringGlobals.Site.DicoMonitoredSites.Values)
								{
									if (site.ProxyCXC != null)
									{
										if (site.EnergySystem1 == null)
											EnergySystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, site, 1, 0);

										//qui ne sont pas deja reconnus
										if ((site.EnergySystem1 != null) && (site.EnergySystem1.DicoInverterSystems.Count == 0))
										{
											InverterSystem invSyst = InverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, site.EnergySystem1, 1, 0);

											if (invSyst.Proxy == null)
											{
												invSyst.NotifyNewIDevice(snmpSyst);
												break;
											}
										}
									}
								}
							}
						}
					}
				}

				//one wire: its modules go into sensors and actuators 101 of the site
				if (OneWireController != null && OneWireController.EquipmentSimpleLink == null)
				{
					SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, 101, 0).NotifyNewIDevice(OneWireController);
				}
			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(ex);
			}
		}

		/// <summary>
		/// Links the rectifier to the first DC system whose CAR proxy accepts it; if none does, the
		/// node stays unlinked.
		/// </summary>
		public void ManageNode(NodeRectifierCar node)
		{
				foreach (DcSystem dcSys in CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.Values)
				{
					if ((dcSys.ProxyDCSystemCar != null) && (dcSys.ProxyDCSystemCar.AddNodeRectifierIfMatch(node)))
						return;
				}
		}
		public void ManageNode(NodeRectifierCordex node)
		{
			// Création du DCSystem si besoin
				if (CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.Count == 0)
				{
					DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, 1, 0);
				}

				foreach (DcSystem dcSys in CompasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.Values)
				{
					// Si aucun variflex n'est lié à ce DCSystem, on teste les connectivités Canopen
					if (dcSys.ProxyDCSystemCor == null && dcSys.ProxyDCSystemCar == null)
					{
						dcSys.CheckProxyCordex();
					}
					if ((dcSys.ProxyDCSystemCor != null) && (dcSys.ProxyDCSystemCor.AddNodeRectifierIfMatchesDefaultRules(node)))
						return;
				}
		}
		public void ManageNode(NodeConverterCordex node)
		{
				if (CompasMonitoringGlobals.Site.EnergySystem1.DicoConverterSystems.Count == 0)
				{
					DCSystemConverter.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, 1, 0);
				}

				foreach (DCSystemConverter convSys in CompasMonitoringGlobals.Site.EnergySystem1.DicoConverterSystems.Values)
				{
					if (convSys.ProxyDCSystemConverterCordex.AddNodeConverterIfMatchesDefaultRules(node))
						return;
				}
		}

		public void ManageNodeExtension(CanOpenNode node)
		{
			// On check d'abord les definitions systemes
			Equipment eqToLinkWith = MySystemDefinition.GetEquipmentToLinkWith(node.MyNodeId);
			if (eqToLinkWith != null)
			{
				if (eqToLinkWith.NotifyNewIDevice(node))
					return;
			}

			// Sensor equipment number is the node id minus 110. Example: node 112 goes to
			// SensorsAndActuators 2. The subtraction is unsigned, so it wraps for node ids below
			// 110.
			uint addr = node.MyNodeId - 110;
			SensorsAndActuators sna = SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, addr, 0);
			sna.NotifyNewIDevice(node);
		}
		public void ManageNodeExtension8R8D(NodeExtension8R8D node)
		{
			SensorsAndActuators sna = SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, node.MyNodeId, 0);
			sna.NotifyNewIDevice(node);
		}
		public void ManageNodeExtensionShuntMux(NodeExtensionShuntMux node)
		{
			SensorsAndActuators sna = SensorsAndActuators.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, node.MyNodeId, 0);
			sna.NotifyNewIDevice(node);
		}
		/// <summary>
		/// The DC system number is the MCU node id minus 100. Example: node 101 becomes master of
		/// DC system 1. A slave joins the DC system of the MCU whose node id is one lower.
		/// </summary>
		public void ManageNode(NodeMcu nodeMCU)
		{
			// Gestion des systemes DC
			uint defaultIdSys = nodeMCU.MyNodeId - 100;

			if (nodeMCU.CanBeAssignedAsMaster())
			{
				DcSystem defaultDCSys = DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, defaultIdSys, 0);
				defaultDCSys.NotifyNewIDevice(nodeMCU);
			}
			else if (nodeMCU.CanBeAssignedAsSlave())
			{
				foreach (NodeMcu mcu in DicoNodeMCU.Values)
				{
					if (mcu.MyNodeId == nodeMCU.MyNodeId - 1)
					{
						DcSystem dcSys = mcu.EquipmentSimpleLink as DcSystem;
						if (dcSys != null)
						{
							if (dcSys.NotifyNewIDevice(nodeMCU))
								return;
						}
					}
				}
			}
		}
		public void ManageNodeCentral(NodeCentral node)
		{
			#region Site et module système
			if(CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem == null)
				CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem = RemotePowerFeedingSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, 1, 0);

			#endregion

			CompasMonitoringGlobals.Site.EnergySystem1.MyRemotePowerFeedingSystem.NotifyNewIDevice(node);
		}

		/// <summary>
		/// Starts at the phase recorded by the LSS master, or at 1, and takes the first inverter
		/// system up to phase 100 with no proxy. The chosen phase is written back so it is found
		/// again next time.
		/// </summary>
		public void ManageNodeT2S(NodeT2S node)
		{
			// On suppose que les T2S seront de Phase 1 ou plus
			uint phase = 1;
			if ((node.CANOpen.LSSMaster.DicoLssDevices.ContainsKey((byte)node.MyNodeId))
				&& (node.CANOpen.LSSMaster.DicoLssDevices[(byte)node.MyNodeId].Phase > 0))
			{
				phase = node.CANOpen.LSSMaster.DicoLssDevices[(byte)node.MyNodeId].Phase;
			}

			// On boucle jusqu'à 100 au cas où l'on n'a pas défini le système correspondant dans le devices.xml
			for (; phase <= 100; phase++)
			{
				InverterSystem invSys = InverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site.EnergySystem1, phase, 0);
				if (invSys.Proxy == null)
				{
					invSys.NotifyNewIDevice(node);

					// On indique qu'on sait que le T2S fait partie de cette phase
					if (node.CANOpen.LSSMaster.DicoLssDevices.ContainsKey((byte)node.MyNodeId))
						node.CANOpen.LSSMaster.DicoLssDevices[(byte)node.MyNodeId].Phase = phase;

					break;
				}
			}
		}

		public void DiscoverPointers()
		{
			lock (Devices)
			{
				foreach (IDevice dev in Devices)
				{
					DiscoverPointersOfDevice(dev);
				}
			}
		}

		/// <summary>
		/// Only pointer entries still unresolved are looked up, so calling this again leaves
		/// resolved pointers unchanged.
		/// </summary>
		public void DiscoverPointersOfDevice(IDevice dev)
		{
			foreach (IEntry ent in dev.Entries.Values)
			{
			   if (ent is EntFloatPointer)
				{
					EntFloatPointer entPoint = ent as EntFloatPointer;
					if (entPoint.EntryPointer == null)
					{
						entPoint.FindInDeviceInventory(this);
					}
				}
			}
		}

		/// <summary>
		/// The table order here does not matter on load, since each device kind is read in its own
		/// pass by element name.
		/// </summary>
		public void AddXmlOfDevices(XmlWriter xmlwriter)
		{
			//on cree un element parent qui a pour enfant tous nos devices
			xmlwriter.WriteStartElement("Devices");


			#region Les Contrôleurs
			xmlwriter.WriteStartElement("CanTable");

			foreach (CanOpenNode node in DicoCanOpenNode.Values)
			{
				node.Info.SaveSpecificInfoToXMLNode(node, xmlwriter);
			}
			xmlwriter.WriteEndElement();
			#endregion

			#region Les equipements RS485
			xmlwriter.WriteStartElement("Rs485Table");
			foreach (Rs485ModbusDevice rs485dev in DicoRs485ModbusDevice.Values)
			{
				rs485dev.Info.SaveSpecificInfoToXmlNode(rs485dev, xmlwriter);
			}
			xmlwriter.WriteEndElement();
			#endregion

			#region SNMP Devices
			xmlwriter.WriteStartElement("SnmpTable");
			foreach (SnmpDevice dev in DicoSnmpDevice.Values)
				dev.Info.SaveSpecificInfoToXMLNode(dev, xmlwriter);
			xmlwriter.WriteEndElement();
			#endregion

			#region Les Equipements non-online

			xmlwriter.WriteStartElement("EquTable");
			foreach (Equipment equ in DicoEquipments.Values)
			{
				equ.Info.SaveSpecificInfoToXMLNode(equ, xmlwriter);
			}
			xmlwriter.WriteEndElement();
			#endregion

			#region Les Parts
			xmlwriter.WriteStartElement("PartTable");
			foreach (var part in CompasMonitoringGlobals.Parts.GetAll())
			{
				part.Info.SaveSpecificInfoToXMLNode(part, xmlwriter);
			}
			xmlwriter.WriteEndElement();
			#endregion
			
			xmlwriter.WriteEndElement();
		}

    /// <summary>
    /// Ajustement des équipements Rs485 présents en fonction
    /// des paramètres / carte d'extension détectées
    /// </summary>
    public void UpdateRs485Devices()
    {
        #region Ajoute les équipements

        List<Rs485ModbusDevice> oldListRs485 = new List<Rs485ModbusDevice>();
        foreach (uint uintKey in DicoRs485ModbusDevice.Keys)
        {
            // Keys are narrowed to byte to index the dictionary again. This only finds the device
            // when the uint key fits in a byte.
            byte key = (byte)uintKey;
            if (!_listRs485Devs.ContainsKey(DicoRs485ModbusDevice[key].InfoRs485.Rs485Address))
                oldListRs485.Add(DicoRs485ModbusDevice[key]);
        }
        foreach (Rs485ModbusDevice mbDev in oldListRs485)
        {
            Remove(mbDev);
        }
        foreach (Rs485DevConf devConf in _listRs485Devs.Values)
        {
            Rs485ModbusDevice mbDev = GetRs485ModbusDevice(devConf.Address);
            if (mbDev != null)
            {
                if (mbDev.InfoRs485.Type == devConf.Type)
                    // Rien à faire pour cette extension : toujours la même
                    continue;
                else
                    // mais le type a changé, on supprime l'ancien
                    Remove(mbDev);
            }

            // Ajout du nouvel équipement Rs485
            DeviceInfoRs485 devInfo = new DeviceInfoRs485(0, devConf.Address, devConf.Type, "");

            Rs485ModbusDevice mbDevice = devInfo.GetCorrespondingDevice( CompasMonitoringGlobals);
            if (mbDevice != null)
            {
                Manage(mbDevice);
            }
            else
            {
                CompasMonitoringGlobals.Debug.AddToListDebug("Unsupported Modbus Device type :" + devConf.Type);
            }
        }
        #endregion
    }

    /// <summary>
    /// A new monitored site under the site, at the first free id (what a CXC site device read over
    /// SNMP is bound to).
    /// </summary>
    public Site GetNewSubSite()
    {
        uint id = Equipment.GetFreeTypedEquipmentIDInCollection<Site>(CompasMonitoringGlobals.Site.DicoMonitoredSites);
        return Site.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, id, 0);
    }

    /// <summary>
    /// Energy system 1 of the site, made on first read (InventoryMgr's EnergySystem, read by the newer
    /// devices' TryToIntegrateInSite).
    /// </summary>
    public EnergySystem EnergySystem
    {
        get
        {
            return CompasMonitoringGlobals.Site.EnergySystem1 ??
                   EnergySystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, 1, 0);
        }
    }

    public DCSystemConverter GetNewDCSystemConverter()
    {
        EnergySystem energySystem = EnergySystem;
        uint id = Equipment.GetFreeTypedEquipmentIDInCollection<DCSystemConverter>(energySystem.DicoConverterSystems);
        return DCSystemConverter.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, energySystem, id, 0);
    }

    public DcSystem GetNewDCSystem()
    {
        EnergySystem energySystem = EnergySystem;
        uint id = Equipment.GetFreeTypedEquipmentIDInCollection<DcSystem>(energySystem.DicoDcSystems);
        return DcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, energySystem, id, 0);
    }

    public InverterSystem GetNewInverterSystem()
    {
        EnergySystem energySystem = EnergySystem;
        uint id = Equipment.GetFreeTypedEquipmentIDInCollection<InverterSystem>(energySystem.DicoInverterSystems);
        return InverterSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, energySystem, id, 0);
    }

    public SolarPowerSystem GetNewSolarPowerSystem()
    {
        EnergySystem energySystem = EnergySystem;
        var solarPowerSystems = new Dictionary<uint, SolarPowerSystem>();
        energySystem.UpdateDicoOfType(ref solarPowerSystems);
        uint id = Equipment.GetFreeTypedEquipmentIDInCollection<SolarPowerSystem>(solarPowerSystems);
        return SolarPowerSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, energySystem, id, 0);
    }

    /// <summary>
    /// The remote DC system of this id under energy system 1, made when absent.
    /// </summary>
    public RemoteDcSystem GetRemoteDcSystem(uint id)
    {
        return RemoteDcSystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, EnergySystem, id, 0);
    }

    /// <summary>
    /// The equipment of a full path ("/site/energy_system/1/dc_system/2"), made under the equipment of
    /// its parent path when absent; null when the path, its parent or its type is unknown.
    /// </summary>
    public Equipment GetNewOrExistingEquipmentByPath(string path)
    {
        if (String.IsNullOrEmpty(path)) return null;
        Equipment equ = CompasMonitoringGlobals.Site.GetEquipment(path);
        if (equ != null) return equ;
        string[] parts = path.TrimEnd('/').Split('/');
        uint id = 0;
        if (parts.Length < 3 || !ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(parts[parts.Length - 1], ref id, 0, uint.MaxValue))
            return null;
        string tag = parts[parts.Length - 2];
        Equipment parent = CompasMonitoringGlobals.Site.GetEquipment(String.Join("/", parts, 0, parts.Length - 2));
        EquStdInfo equInfo = EquStdInfo.GetEquStdInfoOfType(tag);
        if (parent == null || equInfo == null) return null;
        return Equipment.CreateOrGetEqu(CompasMonitoringGlobals, parent, equInfo, id, 0);
    }

    /// <summary>
    /// The equipment of a short path as the newer device infos store it ("dc1", "invs1" under energy
    /// system 1, "sa1", "es1" under the site, "s2" a sub-site), or null.
    /// </summary>
    public Equipment GetEquipmentFromShortPath(string shortPath)
    {
        Equipment equ = null;
        if (shortPath == null)
        {
            return null;
        }
        Site site = CompasMonitoringGlobals.Site;
        // "dc" and "invs" paths live under energy system 1 and get its "es1_" prefix.
        if (shortPath.StartsWith("dc") || shortPath.StartsWith("invs"))
        {
            if (site.EnergySystem1 != null)
                equ = site.EnergySystem1.GetSubEquipmentByShort("es1_" + shortPath);
        }
        else if (shortPath.StartsWith("sa") || shortPath.StartsWith("es"))
        {
            equ = site.GetSubEquipmentByShort("s" + site.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_" + shortPath);
        }
        else if (shortPath.StartsWith("s"))
        {
            equ = site.GetSubEquipmentByShort(shortPath);
        }
        return equ;
    }

    /// <summary>
    /// A copy of the devices, taken under the lock they are added and removed under.
    /// </summary>
    public IDevice[] AllDevicesCopy
    {
        get
        {
            lock (Devices)
            {
                var copy = new IDevice[Devices.Count];
                Devices.CopyTo(copy, 0);
                return copy;
            }
        }
    }

    /// <summary>
    /// InventoryMgr's names of Manage and Remove, as the newer devices and nodes call them.
    /// </summary>
    public void ManageNewDevice(IDevice device)
    {
        Manage(device);
    }

    public void RemoveDev(IDevice removedDevice, string reason)
    {
        Remove(removedDevice);
    }

    /// <summary>
    /// The energy meter a device (an Ethernet or RS485 meter) is bound to: the one its info's
    /// EquPath names, made under the equipment of that path when absent, else the next free one
    /// under energy system 1.
    /// </summary>
    public EnergyMeterEqu GetEnergyMeterFromDevInfo(DeviceInfo devInfo)
    {
        EnergyMeterEqu meter = null;
        string path = devInfo.EquPath;
        string tag = "/" + EquStdInfo.InfoEnergyMeter.TagName + "/";
        int tagIndex = string.IsNullOrEmpty(path) ? -1 : path.LastIndexOf(tag, StringComparison.Ordinal);
        if (tagIndex != -1)
        {
            meter = CompasMonitoringGlobals.Site.GetEquipment(path) as EnergyMeterEqu;
            uint id = 0;
            if (meter == null && ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(path.Substring(tagIndex + tag.Length), ref id, 1, uint.MaxValue))
            {
                Equipment parent = CompasMonitoringGlobals.Site.GetEquipment(path.Substring(0, tagIndex));
                if (parent != null)
                    meter = EnergyMeterEqu.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, parent, id);
            }
        }
        if (meter == null)
        {
            EnergySystem energySystem = CompasMonitoringGlobals.Site.EnergySystem1 ??
                                        EnergySystem.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, CompasMonitoringGlobals.Site, 1, 0);
            var meters = new Dictionary<uint, EnergyMeterEqu>();
            energySystem.UpdateDicoOfType(ref meters);
            meter = EnergyMeterEqu.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, energySystem,
                                                                 Equipment.GetFreeTypedEquipmentIDInCollection<EnergyMeterEqu>(meters));
        }
        return meter;
    }

    /// <summary>
    /// The RS485 serial devices of the inventory (its devices that are serial devices), as the web pages
    /// list them.
    /// </summary>
    public ZalmeMex.Collections.DeviceCollection<ZalmeMex.Features.SerialBus.SerialDevice> DicoRs485SerialDevice
    {
        get
        {
            var serialDevices = new ZalmeMex.Collections.DeviceCollection<ZalmeMex.Features.SerialBus.SerialDevice>();
            lock (Devices)
            {
                foreach (IDevice device in Devices)
                {
                    var serialDevice = device as ZalmeMex.Features.SerialBus.SerialDevice;
                    if (serialDevice != null)
                    {
                        serialDevices.Add(serialDevice);
                    }
                }
            }
            return serialDevices;
        }
    }

    /// <summary>
    /// The Modbus TCP devices of the inventory (its devices that are Ethernet Modbus devices), as the web
    /// pages list them.
    /// </summary>
    public ZalmeMex.Collections.DeviceCollection<ZalmeMex.Features.Ethernet.DevModbus.EthernetModbusDevice> DicoModbusEthDevice
    {
        get
        {
            var ethDevices = new ZalmeMex.Collections.DeviceCollection<ZalmeMex.Features.Ethernet.DevModbus.EthernetModbusDevice>();
            lock (Devices)
            {
                foreach (IDevice device in Devices)
                {
                    var ethDevice = device as ZalmeMex.Features.Ethernet.DevModbus.EthernetModbusDevice;
                    if (ethDevice != null)
                    {
                        ethDevices.Add(ethDevice);
                    }
                }
            }
            return ethDevices;
        }
    }

    /// <summary>
    /// The site, then every equipment under it, in tree order (the dashboard's order).
    /// </summary>
    public List<Equipment> GetListOfEquipmentOrderedAsTree()
    {
        var list = new List<Equipment>();
        AddEquipmentAndSubEquipmentsTo(CompasMonitoringGlobals.Site, list);
        return list;
    }

    private static void AddEquipmentAndSubEquipmentsTo(Equipment equ, List<Equipment> list)
    {
        list.Add(equ);
        foreach (Equipment sub in equ.ListOfSubEquipment.ToArray())
        {
            AddEquipmentAndSubEquipmentsTo(sub, list);
        }
    }

    public Rs485ModbusDevice GetRs485ModbusDevice(byte address)
    {
        foreach (Rs485ModbusDevice mbDev in DicoRs485ModbusDevice.Values)
        {
            if (mbDev.InfoRs485.Rs485Address == address)
                return mbDev;
        }
        return null;
    }

    /// <summary>
    /// Parses entries of the form Type(Address) separated by ';'. Example: "A(3);B(7)" gives
    /// address 3 with type A and address 7 with type B. Entries without '(' are ignored. A bad or
    /// duplicate address, or a missing ')', throws before the stored config changes, so false is
    /// returned and the old configuration is kept.
    /// </summary>
    public bool UpdateRs485Configuration(string newconfig)
    {
        string[] confList = newconfig.Split(';');

        Dictionary<byte, Rs485DevConf> newlist = new Dictionary<byte, Rs485DevConf>();

        try
        {

        //Création de la nouvelle liste Rs485
        for (int i = 0; i < confList.Length; i++)
        {
            int index = confList[i].IndexOf('(');
            if (index != -1)
            {
                string type = confList[i].Substring(0, index);
                string addr = confList[i].Substring(confList[i].IndexOf('(') + 1);
                addr = addr.Substring(0, addr.IndexOf(')'));
                // byte.Parse accepts 0 to 255 only; anything else throws.
                byte newAddress = byte.Parse(addr);
                newlist.Add(newAddress, new Rs485DevConf(newAddress, type));
            }
        }
        Rs485ExtensionsConfig = newconfig;

          _listRs485Devs = newlist;
          UpdateRs485Devices();
          return true;
        }
        catch
        {
          // Pas changé la vraie config
          return false;
        }
      }

    /// <summary>
      /// Structure simple représentant une paire (Address, Type) d'un équipement Rs485
      /// </summary>
      public class Rs485DevConf
      {
          public byte Address;
          public string Type;

          public Rs485DevConf(byte addr, string type)
          {
              Address = addr;
              Type = type;
          }
      }

    /// <summary>
    /// The root site and the globals, under the names the newer devices' TryToIntegrateInSite reads them by
    /// (InventoryMgr.Site, CompasGlobalsLink).
    /// </summary>
    public Site Site
    {
      get { return CompasMonitoringGlobals.Site; }
    }

    public CompasGlobals CompasGlobalsLink
    {
      get { return CompasMonitoringGlobals; }
    }

    /// <summary>
    /// The full equipment path of a short one, as the newer device infos give it ("dc1" gives
    /// "/site/energy_system/1/dc_system/1").
    /// </summary>
    public static string ConvertShortPathToFullPath(string shortPath)
    {
      var strFull = "";
      var allPath = EquStdInfo.GetListOfShortNamesUnderEnergySystem();
      foreach (var item in allPath)
      {
        // A short path that starts with a name under the energy system is rooted at energy system
        // 1.
        if (shortPath.StartsWith(item))
        {
          strFull += "/site/energy_system/1";
          break;
        }
      }

      if (strFull == "" && (shortPath.StartsWith("sa") || shortPath.StartsWith("es")))
      {
        strFull += "/site";
      }
      else if (shortPath.StartsWith(EquStdInfo.InfoEvseGroup.Shortname))
      {
        strFull += "/site/" + EquStdInfo.InfoEvseSystem.TagName + "/1";
      }
      // Each "_" token is split at its first digit into a short name and an id. For example, "dc2"
      // becomes short name "dc" and id "2". A token with no digit, or with an unknown short name,
      // adds nothing.
      var strTab = shortPath.Split('_');

      foreach (var str in strTab)
      {
        var strP = "";
        var strS = "";
        for (var i = 0; i < str.Length; i++)
        {
          if (Char.IsDigit(str[i]))
          {
            strP = str.Substring(0, i);
            strS = str.Substring((i));
            break;
          }
        }

        var info = EquStdInfo.GetEquStdInfoOfShortName(strP);
        if (info != null)
        {
          strFull += "/" + info.TagName + "/" + strS;
        }
      }

      return strFull;
    }
	}
}
