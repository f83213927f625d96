// Stand-in for another product's drive data adaption interfaces (ToDo synchronisation), not the real product:
// one small provider DLC that answers for the drive objects the host gave it.
using System;
using System.Collections.Generic;
using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;

namespace Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces
{
    /// <summary>
    /// Imitates drive data adaption interfaces: the provider keeps the drive objects given to
    /// AddDriveObject and answers for exactly those, hands each one a DriveService, and that
    /// service returns a DataSetService for any data set number; GetDoParamValues stores the
    /// data-set service itself under DOParameter.DriveDataSet, where it reports its number as an
    /// Int.
    /// </summary>
    public enum DOParameter
    {
        DriveDataSet,
    }

    public enum DoParameterType
    {
        Int,
        Bool,
        SuperBool,
    }

    public interface IDoParameter
    {
        DoParameterType Type { get; }
        object Value { get; }
    }

    public interface IToDoParameterSynchronService
    {
        void GetDoParamValues(ref Guid fingerprint, ref IDictionary<DOParameter, IDoParameter> values);
    }

    public interface IToDoDriveDataSetSynchronService
    {
        IToDoParameterSynchronService GetSynchronServiceForDDS(uint driveDataSet);
    }

    public interface IToDoSynchronServiceProvider
    {
        bool IsResponsibleForDriveObject(ICoreObject driveObject);
        IToDoDriveDataSetSynchronService GetServiceForDo(ICoreObject driveObject);
    }
}

namespace Siemens.Welrator.Tech.Base.ESDataAdaption
{
    /// <summary>
    /// Answers for the drive objects added to it, with a service for each of their drive data sets.
    /// </summary>
    public class ToDoSynchronServiceProvider : DlcBase, IToDoSynchronServiceProvider
    {
        private readonly List<ICoreObject> m_DriveObjects = new List<ICoreObject>();

        public void AddDriveObject(ICoreObject driveObject) { m_DriveObjects.Add(driveObject); }

        public bool IsResponsibleForDriveObject(ICoreObject driveObject) { return m_DriveObjects.Contains(driveObject); }

        public IToDoDriveDataSetSynchronService GetServiceForDo(ICoreObject driveObject)
        {
            return IsResponsibleForDriveObject(driveObject) ? new DriveService(driveObject) : null;
        }

        public class DriveService : IToDoDriveDataSetSynchronService
        {
            internal DriveService(ICoreObject driveObject) { DriveObject = driveObject; }

            public ICoreObject DriveObject { get; }

            public IToDoParameterSynchronService GetSynchronServiceForDDS(uint driveDataSet)
            {
                return new DataSetService(DriveObject, driveDataSet);
            }
        }

        public class DataSetService : IToDoParameterSynchronService, IDoParameter
        {
            internal DataSetService(ICoreObject driveObject, uint driveDataSet)
            {
                DriveObject = driveObject;
                DriveDataSet = driveDataSet;
            }

            public ICoreObject DriveObject { get; }
            public uint DriveDataSet { get; }
            public DoParameterType Type { get { return DoParameterType.Int; } }
            public object Value { get { return (int)DriveDataSet; } }

            public void GetDoParamValues(ref Guid fingerprint, ref IDictionary<DOParameter, IDoParameter> values)
            {
                values[DOParameter.DriveDataSet] = this;
            }
        }
    }
}
