/*
 * Holds a pointer to a native index definition, passed in by code within this assembly through the
 * internal constructor.
 */
using System;
using System.Device;

using TelleRa;
using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet.Database
{
    public class IndexDefinition
    {
        unsafe TelleRa.Database.IndexDefinition* indexDef;
        unsafe internal IndexDefinition(TelleRa.Database.IndexDefinition* Index)
        {
            this.indexDef = Index;
        }
    }
}
