// Stand-in for the host program's plug-in framework: the attribute the host finds plug-ins by,
// and the interfaces it calls them through.
using System;
using System.Collections.Generic;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;

namespace ChipCommon.Attributes
{
    /// <summary>
    /// Marks a chip plug-in class; the host loads the class that carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChipPluginAttribute : Attribute
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public bool IsUncertain { get; set; }
        public string Version { get; set; }
        public string ToolTip { get; set; }
    }
}

namespace ChipCommon.Interfaces
{
    /// <summary>
    /// A plug-in that gives the host register writes, as PackageRequest or Block.
    /// </summary>
    public interface ICommunication2
    {
        List<TSource> GetPackages<TSource>();
    }

    /// <summary>
    /// A plug-in that reads its values back from data read off a receiver card.
    /// </summary>
    public interface IConvertChipReadDataFromScanBoard
    {
        void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card);
    }
}
