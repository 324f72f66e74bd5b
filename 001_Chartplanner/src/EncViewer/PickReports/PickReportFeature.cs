/*
 * Builds a pick report node for one drawn chart feature. It looks the feature up in the
 * S57Manager, then copies the object class description and every attribute. It then recurses into
 * the feature's Slaves as child nodes, so the node tree follows the drawn master and slave
 * structure. When the manager returns no info, the node is labeled "Unknown feature", the feature
 * ID is logged, and the node keeps no attributes or children.
 */
using System;
using System.Collections.Generic;
using Chartplanner.Manager.Logmanager;
using ENCX;

namespace Chartplanner.EncViewer.PickReports
{
  internal class PickReportFeature
  {
    public PickReportFeature(S57DrawnFeature s57Feature, S57Manager s57Manager)
    {
      if (s57Feature == null)
      {
        throw new ArgumentNullException(nameof(s57Feature));
      }

      var featureInfo = s57Manager.FeatureInfo(s57Feature.FeatureID);

      if (featureInfo == null)
      {
        Description = "Unknown feature";
        var logger = new LoggingFactory().Controller.CpLogger;
        logger.Log($"FeatureInfo not found for featureID: {s57Feature.FeatureID}");
        return;
      }

      Description = featureInfo.ObjectClass.Description;

      foreach (S57AttributeValue s57AttributeValue in featureInfo.Attributes)
      {
        Attributes.Add(new PickReportAttribute(s57AttributeValue));
      }

      foreach (S57DrawnFeature s57ChildFeature in s57Feature.Slaves)
      {
        Children.Add(new PickReportFeature(s57ChildFeature, s57Manager));
      }
    }

    public string                         Description { get; }
    public ICollection<PickReportAttribute> Attributes { get; } = new List<PickReportAttribute>();
    public ICollection<PickReportFeature>   Children { get; }   = new List<PickReportFeature>();    
  }
}
