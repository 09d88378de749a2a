/*
 * For each configured path, logs a JSON record of the path and whether something exists there, as
 * a file or a directory, under one shared key. Paths are checked in the order given, each inside
 * its own try/catch, so a failure on one path is logged as an exception and the remaining paths
 * are still checked.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.UDC.Core.Helpers;
using NationalInstruments.UDC.Core.Logging;

namespace NationalInstruments.UDC.Core.ComputerInfo.Wmi
{
    
    public sealed class PathPresenceComputerInfoLogger : IComputerInfoLogger
    {
        
        internal const string PathExistsKey = "UDC_PATH_EXISTS";
        internal const string PathFieldName = "Path";
        internal const string PathExistsFieldName = "PathExists";

        
        private readonly ILogger logger;
        private readonly IReadOnlyList<string> pathsToCheck;
        private readonly IFileHelper fileHelper;

        
        public PathPresenceComputerInfoLogger(ILogger logger, params string[] pathsToCheck)
            : this(logger, new FileHelper(), pathsToCheck)
        {
        }

        
        internal PathPresenceComputerInfoLogger(ILogger logger, IFileHelper fileHelper, params string[] pathsToCheck)
        {
            this.logger = logger;
            // When no paths are passed, the list is empty and LogComputerInfo logs nothing.
            this.pathsToCheck = pathsToCheck;
            this.fileHelper = fileHelper;
        }

        
        public void LogComputerInfo()
        {
            foreach (var path in pathsToCheck)
            {
                try
                {
                    // The || short-circuits, so the directory check runs only when no file exists
                    // there; e.g. a folder path gives false then true, logging PathExists as true.
                    bool pathExists = fileHelper.FileExists(path) || fileHelper.DirectoryExists(path);
                    var dictionary = new Dictionary<string, object>
                    {
                        { PathFieldName, path },
                        { PathExistsFieldName, pathExists }
                    };
                    logger.LogJson(PathExistsKey, dictionary);
                }
                catch (Exception e)
                {
                    logger.LogException($"{nameof(PathPresenceComputerInfoLogger)}", e);
                }
            }
        }
    }
}
