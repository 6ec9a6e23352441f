using Common.Library.Attributes;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using System.Threading.Tasks;

namespace IxvoNix.Core
{

    /// <summary>
    /// Базовый класс для системы конфигурации устройств.
    /// Представляет из себя динамическое дерево объектов, каждый из которых выполняет одну или несколько функций.
    /// Например, объект класса <see cref="Devices.Inputs.DiscreteInput"/> - элемент дерева, описывающий один из входов устройства, реагирующий на сухие контакты - переключатели.
    /// Это в том числе элемент драйвера, отвечающий за хранение и обновление параметров и состояния этого объекта.
    /// Объект данного класса хранит информацию о подключении и настройках программы. <see cref="Connection"/>.
    /// Также, Класс хранит текущие параметры устройства. <see cref="Params"/>.
    /// В зависимости от режима работы, они могут быть как синхронизированы с памятью устройства, так и являться локальными/черновыми.
    /// </summary>
    public class ConfigurationObject : ObservableModel, ICloneable, IReadOnlyConfigurationObject
    {
        [JsonIgnore] private ACCESS_LEVEL accessLevel = ACCESS_LEVEL.CONFIGURATION_LEVEL_1;
        private ConfigurationObject parent;
        private string header;
        private string typeIdent;
        private string description;
        private SafeObservableCollection<ConfigurationObject> children;
        private int id;
        private byte address;
        private byte caseNumber;
        private bool isDouble;
        private string name;
        [JsonIgnore] private IxvoNix.Core.DataIO.Connection.DeviceConnection connection;
        [JsonIgnore] private DEVICE_STATE state;
        private int labelCount;
        private int numConfigurationHalfPages;
        private List<byte[]> basis;
        private string metaData = string.Empty;
        private bool isModbusDevice;
        private bool isVirtual;
        private DateTime programVersion;
        private int orderNum; // Порядковый номер объекта. Служит для определения групп доступа из файла

        /// <summary>
        /// Указатель на вышестоящий объект в дереве. Исключением является единственный корневой объект.
        /// </summary>
        public ConfigurationObject Parent
        {
            get => this.parent;
            set => this.SetProperty<ConfigurationObject>(ref this.parent, value, nameof(Parent));
        }

        /// <summary>Заголовок/имя объекта в дереве.</summary>
        [Parameter("TEST HEADER", "MUCH LONGER TEST HEADER")]
        public string Header
        {
            get => this.header;
            set => this.SetProperty<string>(ref this.header, value, nameof(Header));
        }

        public string TypeIdent
        {
            get => this.typeIdent;
            set => this.SetProperty<string>(ref this.typeIdent, value, nameof(TypeIdent));
        }

        /// <summary>Описание элемента.</summary>
        public string Description
        {
            get => this.description;
            set => this.SetProperty<string>(ref this.description, value, nameof(Description));
        }

        /// <summary>Все дочерние элементы данного объекта. Инициализируется в конструкторах наследников данного класса.</summary>
        public SafeObservableCollection<ConfigurationObject> Children
        {
            get => this.children;
            set
            {
                // The field is assigned before SetProperty, so SetProperty may see no change and
                // skip the notification.
                this.children = value;
                this.SetProperty<SafeObservableCollection<ConfigurationObject>>(ref this.children, value, nameof(Children));
            }
        }

        /// <summary>Тип данного объекта.</summary>
        public int ID
        {
            get => this.id;
            set
            {
                // The same applies here: the early assignment may make SetProperty see the value
                // as unchanged.
                this.id = value;
                this.SetProperty<int>(ref this.id, value, nameof(ID));
            }
        }

        public byte Address
        {
            get => this.address;
            set => this.SetProperty<byte>(ref this.address, value, nameof(Address));
        }

        /// <summary>Порядковый номер данного объекта, как конечного устройства.</summary>
        public byte CaseNumber
        {
            get => this.caseNumber;
            set => this.SetProperty<byte>(ref this.caseNumber, value, nameof(CaseNumber));
        }

        public bool IsDouble
        {
            get => this.isDouble;
            set => this.SetProperty<bool>(ref this.isDouble, value, nameof(IsDouble));
        }

        public string Name
        {
            get => this.name;
            set => this.SetProperty<string>(ref this.name, value, nameof(Name));
        }

        /// <summary>Текущее подключение объекта.</summary>
        [JsonIgnore]
        public DataIO.Connection.DeviceConnection Connection
        {
            get => this.connection;
            private set => this.SetProperty<DataIO.Connection.DeviceConnection>(ref this.connection, value, nameof(Connection));
        }

        /// <summary>Статус объекта.</summary>
        [JsonIgnore]
        public DEVICE_STATE State
        {
            get => this.state;
            private set => this.SetProperty<DEVICE_STATE>(ref this.state, value, nameof(State));
        }

        /// <summary>Уровень доступа к объекту.</summary>
        [JsonIgnore]
        public ACCESS_LEVEL AccessLevel
        {
            get => this.accessLevel;
            private set => this.SetProperty<ACCESS_LEVEL>(ref this.accessLevel, value, nameof(AccessLevel));
        }

        /// <summary>Кол-во нательных этикеток данного устройства, которые нужно записать / считать</summary>
        public int LabelCount
        {
            get => this.labelCount;
            set => this.SetProperty<int>(ref this.labelCount, value, nameof(LabelCount));
        }

        /// <summary>Кол-во страниц конфигурации данного устройства, которые нужно записать / считать</summary>
        public int NumConfigurationHalfPages
        {
            get => this.numConfigurationHalfPages;
            set => this.SetProperty<int>(ref this.numConfigurationHalfPages, value, nameof(NumConfigurationHalfPages));
        }

        /// <summary>Сырые данные, полученные из устройства</summary>
        public List<byte[]> Basis
        {
            get => this.basis;
            set => this.SetProperty<List<byte[]>>(ref this.basis, value, nameof(Basis));
        }

        /// <summary>Мета - информация об устройстве, которая в теоретическом случае понадобится в будущем. В данном случае - CRC для больших проектов счётчиков</summary>
        public string MetaData
        {
            get => this.metaData;
            set => this.SetProperty<string>(ref this.metaData, value, nameof(MetaData));
        }

        /// <summary>Признак того, что устройство работает в режиме Modbus</summary>
        public bool IsModbusDevice
        {
            get => this.isModbusDevice;
            set => this.SetProperty<bool>(ref this.isModbusDevice, value, nameof(IsModbusDevice));
        }

        /// <summary>Признак того, что для данного устройства уже не нужен физический адрес</summary>
        public bool IsVirtual
        {
            get => this.isVirtual;
            set => this.SetProperty<bool>(ref this.isVirtual, value, nameof(IsVirtual));
        }

        /// <summary>
        /// Size of the data part of an order frame built for this object: one 22-byte page.
        /// </summary>
        [JsonIgnore]
        public int MaxFrameSize => 22;

        /// <summary>Версия ПО устройства</summary>
        public DateTime ProgramVersion
        {
            get => this.programVersion;
            set => this.SetProperty<DateTime>(ref this.programVersion, value, nameof(ProgramVersion));
        }

        /// <summary>Порядковый номер объекта. Служит для определения групп доступа из файла</summary>
        public int OrderNum
        {
            get => this.orderNum;
            set => this.SetProperty<int>(ref this.orderNum, value, nameof(OrderNum));
        }

        [JsonIgnore]
        public virtual Type Type => this.GetType();

        [JsonIgnore]
        public virtual Type ParentType => this.Parent?.GetType() ?? typeof(ConfigurationObject);

        public virtual int HardwareType { get; set; }

        public IConfigurationFetcher FetcherStrategy { get; set; }

        public IConfigurationWriter WriterStrategy { get; set; }

        public IService ServiceStrategy { get; set; }

        public ConfigurationObject(string _header, int _ID, ConfigurationObject _parent = null)
        {
            this.Header = _header;
            // Children must exist before the Parent is set, because the other methods enumerate
            // the collection without a null check.
            this.Children = new SafeObservableCollection<ConfigurationObject>();
            this.Parent = _parent;
            this.ID = _ID;
            // These default strategies are set only by this constructor. Objects built through the
            // JSON constructor start without them.
            this.FetcherStrategy = new MultiprocessorDeviceConfigurationFetcher();
            this.WriterStrategy = new MultiprocessorDeviceConfigurationWriter();
        }

        [JsonConstructor]
        protected ConfigurationObject()
        {
        }

        /// <summary>
        /// Изменяет соединение с устройством на новое. В каждом объекте в дереве рекурсивно изменяется устанавливается копия данного соединения для дальнейшей работы.
        /// Перед созданием устанавливает значение статуса <see cref="DEVICE_STATE.CONNECTED"/>
        /// </summary>
        /// <param name="newConnection">Новое соединение для замены текущего в этом объекте</param>
        public void ChangeConnection(IxvoNix.Core.DataIO.Connection.DeviceConnection newConnection)
        {
            if (newConnection == null)
                return;
            this.State = DEVICE_STATE.CONNECTED;
            this.Connection = newConnection;
            // Access drops to OBSERVER on every connection change. It is raised again only through
            // Enable or ChangeAccessLevel.
            this.AccessLevel = ACCESS_LEVEL.OBSERVER;
            // Each child gets its own clone of the connection, so retargeting one child's
            // DeviceTypeID and FieldID never changes the parent's or a sibling's connection.
            foreach (ConfigurationObject child in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
            {
                DataIO.Connection.DeviceConnection deviceConnection = newConnection.Clone();
                // Virtual children keep the parent's device type and field id, since they have no
                // physical address of their own. Only non-virtual children are addressed by their
                // own ID and Address.
                if (!child.IsVirtual)
                {
                    // ID is an int and is cast to byte here, so only its low 8 bits reach the
                    // connection. For example, 300 becomes 44.
                    deviceConnection.DeviceTypeID = (byte)child.ID;
                    deviceConnection.FieldID = child.Address;
                }
                child.ChangeConnection(deviceConnection);
            }
        }

        /// <summary>Отключает соединение с устройством.</summary>
        public async Task<bool> Disable()
        {
            this.State = DEVICE_STATE.OFFLINE;
            this.AccessLevel = ACCESS_LEVEL.CONFIGURATION_LEVEL_1;
            // Only the root disables the shared transport. Children carry cloned connections and
            // only have their state and access reset.
            if (this.Parent == null && this.Connection != null)
                await this.Connection.Disable();
            foreach (ConfigurationObject configurationObject in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
                await configurationObject.Disable();
            bool? status = this.Connection?.Status;
            // The result is true only when a connection exists and its Status is false. Without a
            // connection, or with a null status, it returns false.
            return status.HasValue && !status.GetValueOrDefault();
        }

        /// <summary>Включает соединение с устройством.</summary>
        /// <param name="setConnected">Переводить ли сразу статус соединения в <see cref="DEVICE_STATE.CONNECTED"/> или <see cref="DEVICE_STATE.OFFLINE"/></param>
        public async Task<bool> Enable(bool setConnected = true)
        {
            bool flag = this.Connection != null;
            if (flag)
                flag = await this.Connection.Enable();
            // Children are enabled only after this object's connection has enabled. If that step
            // fails, nothing below is touched and the states stay as they were.
            if (flag)
            {
                foreach (ConfigurationObject child in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
                    await child.Enable(setConnected);
                // The state is set after all children finish, so a parent never reports CONNECTED
                // before its subtree has been enabled.
                this.State = setConnected ? DEVICE_STATE.CONNECTED : DEVICE_STATE.OFFLINE;
                // If AccessControl returns null, the default of ACCESS_LEVEL is used, which is its
                // zero value.
                this.AccessLevel = AccessControl.GetCurrentAccessLevel((ConfigurationObject)this).GetValueOrDefault();
                return true;
            }
            return false;
        }

        /// <summary>Проверяет статус соединения каждого из объектов в иерархии и отключает его, если он отвалился.</summary>
        public async Task<bool> ValidateConnection()
        {
            bool flag = false;
            if (this.Connection != null)
            {
                // A lost connection triggers Disable only once. An object already OFFLINE is not
                // disabled again, and the call still returns false.
                if (await Connection.IsConnected())
                    flag = true;
                else if (State != DEVICE_STATE.OFFLINE)
                    await Disable();
            }
            return flag;
        }

        /// <summary>Определяет может ли данный объект записываться в устройство</summary>
        public async Task<bool> CanWrite()
        {
            // The write right is checked before the connection, so a refused write reports the
            // error without touching the device.
            if (!AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_1, this))
            {
                Reporter.StatusError("Brak uprawnień do wykonania tej operacji");
                return false;
            }
            return await this.CanFetch();
        }

        /// <summary>Определяет может ли данный объект считываться с устройства</summary>
        public async Task<bool> CanFetch()
        {
            // ValidateConnection may itself switch the object to OFFLINE, so the state is read
            // only after it has run.
            return await this.ValidateConnection() && this.State != DEVICE_STATE.OFFLINE;
        }

        public async Task<bool> CanRead()
        {
            // Unlike CanFetch, this never disables anything on a lost link. It only reports
            // whether reading is possible right now.
            bool flag = this.Connection != null;
            if (flag)
                flag = await this.Connection.IsConnected();
            return flag &&
                   (this.State == DEVICE_STATE.IN_SYNC || this.State == DEVICE_STATE.CONNECTED ||
                    this.State == DEVICE_STATE.NOT_IN_SYNC);
        }

        public void ChangeState(DEVICE_STATE inState)
        {
            // OFFLINE can be neither entered nor left here. Only Disable and Enable move an object
            // into or out of OFFLINE.
            if (this.State == DEVICE_STATE.OFFLINE || inState == DEVICE_STATE.OFFLINE)
                return;
            this.State = inState;
        }

        public void ChangeAccessLevel(ACCESS_LEVEL accessLevel)
        {
            // The level spreads to the whole subtree.
            this.AccessLevel = accessLevel;
            // A null Children collection counts as empty here, so objects built with the JSON
            // constructor do not throw.
            if ((this.Children?.Count ?? 0) <= 0)
                return;
            foreach (ConfigurationObject child in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
                child.ChangeAccessLevel(accessLevel);
        }

        public virtual void Initialize()
        {
            this.Basis = new List<byte[]>();
            // One buffer is made per configuration half-page and one per label, with configuration
            // pages first. For example, 4 half-pages and 2 labels give 6 buffers of 22 bytes each.
            for (int index = 0; index < this.NumConfigurationHalfPages + this.LabelCount; ++index)
                this.Basis.Add(new byte[22]);
        }

        /// <summary>
        /// Parent links are restored for the direct children only, for example after
        /// deserialization. Each child then takes its OrderNum from its index.
        /// </summary>
        public virtual void ReassignParentStatus()
        {
            foreach (ConfigurationObject child in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
            {
                child.Parent = this;
                child.RestoreOrder();
            }
        }

        public ConfigurationObject GetHierarchyTop()
        {
            // A parent that points back to itself is treated as the root, so the walk up the tree
            // stops there.
            return this.Parent == null || object.ReferenceEquals((object)this.Parent, (object)this) ? this : this.Parent.GetHierarchyTop();
        }

        public IEnumerable<T> FindChildrenOfType<T>() where T : ConfigurationObject
        {
            foreach (ConfigurationObject child in (System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children)
            {
                if (child is T obj)
                    yield return obj;
            }
        }

        public virtual void AddChild(ConfigurationObject child)
        {
            // Adding a child that is already present does nothing, so no duplicates appear and no
            // order is recomputed.
            if (((System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children).Contains(child))
                return;
            // The child is detached from its old parent first, so an object is never listed under
            // two parents. The field is used here instead of the property, so no change
            // notification is raised for this step.
            child.parent?.RemoveChild(child);
            ((System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children).Add(child);
            child.Parent = this;
            // This recomputes this object's own index in its parent. The moved child's OrderNum is
            // set only by ReassignParentStatus.
            this.RestoreOrder();
        }

        public virtual void RemoveChild(ConfigurationObject child)
        {
            if (!((System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children).Contains(child))
                return;
            ((System.Collections.ObjectModel.Collection<ConfigurationObject>)this.Children).Remove(child);
            // The field is set directly, so no Parent change notification is raised on removal.
            child.parent = (ConfigurationObject)null;
            this.RestoreOrder();
        }

        public virtual void RestoreOrder()
        {
            if (this.parent == null)
                return;
            // OrderNum is the index among the parent's children, or -1 if the parent does not list
            // this object.
            this.OrderNum = ((System.Collections.ObjectModel.Collection<ConfigurationObject>)this.parent.Children).IndexOf(this);
        }

        public virtual void Translate(List<byte[]> rawData)
        {
            // Extra pages are accepted and kept. Fewer than half-pages plus labels is an error.
            // The list is stored by reference, not copied.
            if (rawData.Count < this.NumConfigurationHalfPages + this.LabelCount)
                throw new ArgumentOutOfRangeException("Invalid number of pages." + string.Format("Expected: {0}. Fetched: {1}.", (object)(this.NumConfigurationHalfPages + this.LabelCount), (object)rawData.Count));
            this.Basis = rawData;
        }

        /// <summary>
        /// The pages to write to the device; a model that edits its fields builds them from its
        /// fields over the basis it was read from.
        /// </summary>
        public virtual List<byte[]> Translate()
        {
            return this.Basis;
        }

        /// <summary>A deep copy of this object and what it holds.</summary>
        public virtual object Clone() => this.DeepClone<ConfigurationObject>();

        /// <summary>A deep copy of this object, typed as T.</summary>
        public T Clone<T>() where T : ConfigurationObject => (T)this.Clone();

        /// <summary>
        /// The interface clone is a deep copy. Fields marked JsonIgnore, such as the connection,
        /// state and access level, may not survive it if the copy goes through JSON.
        /// </summary>
        ConfigurationObject IReadOnlyConfigurationObject.Clone() => this.DeepClone<ConfigurationObject>();
    }
}
