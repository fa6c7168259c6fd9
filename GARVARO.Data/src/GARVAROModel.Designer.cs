using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;

[assembly: EdmRelationshipAttribute("GARVAROModel", "ScenarioTask", "Scenario", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(GARVARO.Data.Scenario), "Task", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(GARVARO.Data.Task))]

namespace GARVARO.Data
{
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="GARVAROModel", Name="Scenario")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Scenario : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Scenario object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="description">Initial value of the Description property.</param>
        /// <param name="status">Initial value of the Status property.</param>
        /// <param name="resultQuery">Initial value of the ResultQuery property.</param>
        public static Scenario CreateScenario(global::System.Guid id, global::System.String description, global::System.String status, global::System.String resultQuery)
        {
            Scenario scenario = new Scenario();
            scenario.Id = id;
            scenario.Description = description;
            scenario.Status = status;
            scenario.ResultQuery = resultQuery;
            return scenario;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Status
        {
            get
            {
                return _Status;
            }
            set
            {
                ReportPropertyChanging("Status");
                _Status = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Status");
            }
        }
        private global::System.String _Status;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String ResultQuery
        {
            get
            {
                return _ResultQuery;
            }
            set
            {
                ReportPropertyChanging("ResultQuery");
                _ResultQuery = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ResultQuery");
            }
        }
        private global::System.String _ResultQuery;

        #endregion


        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("GARVAROModel", "ScenarioTask", "Task")]
        public EntityCollection<Task> Tasks
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Task>("GARVAROModel.ScenarioTask", "Task");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Task>("GARVAROModel.ScenarioTask", "Task", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="GARVAROModel", Name="Task")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Task : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Task object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="description">Initial value of the Description property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        /// <param name="status">Initial value of the Status property.</param>
        /// <param name="startTick">Initial value of the StartTick property.</param>
        /// <param name="endTick">Initial value of the EndTick property.</param>
        /// <param name="outputId">Initial value of the OutputId property.</param>
        public static Task CreateTask(global::System.Guid id, global::System.String description, global::System.String type, global::System.String status, global::System.Int64 startTick, global::System.Int64 endTick, global::System.String outputId)
        {
            Task task = new Task();
            task.Id = id;
            task.Description = description;
            task.Type = type;
            task.Status = status;
            task.StartTick = startTick;
            task.EndTick = endTick;
            task.OutputId = outputId;
            return task;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Description
        {
            get
            {
                return _Description;
            }
            set
            {
                ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Description");
            }
        }
        private global::System.String _Description;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Type
        {
            get
            {
                return _Type;
            }
            set
            {
                ReportPropertyChanging("Type");
                _Type = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Type");
            }
        }
        private global::System.String _Type;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Status
        {
            get
            {
                return _Status;
            }
            set
            {
                ReportPropertyChanging("Status");
                _Status = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Status");
            }
        }
        private global::System.String _Status;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 StartTick
        {
            get
            {
                return _StartTick;
            }
            set
            {
                ReportPropertyChanging("StartTick");
                _StartTick = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StartTick");
            }
        }
        private global::System.Int64 _StartTick;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 EndTick
        {
            get
            {
                return _EndTick;
            }
            set
            {
                ReportPropertyChanging("EndTick");
                _EndTick = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EndTick");
            }
        }
        private global::System.Int64 _EndTick;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String OutputId
        {
            get
            {
                return _OutputId;
            }
            set
            {
                ReportPropertyChanging("OutputId");
                _OutputId = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("OutputId");
            }
        }
        private global::System.String _OutputId;

        #endregion

    }

    #endregion

    
}
