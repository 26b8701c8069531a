/*
 * Declares enums for license data; LicenseResponse.Status uses StatusEnum, and ModulesEnum and
 * AppNameEnum list named values.
 */
using System.Net.Http;
using PelneRel.Database;
using Newtonsoft.Json;

namespace PelneRel.Api.License;
public enum StatusEnum
{
    /// <summary>
    /// First member, with value 0, so it is the default of an unset StatusEnum.
    /// </summary>
    Error,
    Expired,
    Active,
    Trial
}


public enum AppNameEnum
{
    [System.ComponentModel.Description("PelneRel_Baselinker")]
    PelneRel_Baselinker,
    [System.ComponentModel.Description("BeldarelERPConnector_Baselinker_SubiektGT")]
    BeldarelERPConnector_Baselinker_SubiektGT
}

public enum ModulesEnum
{
    Subiekt,
    PelneRelClassic
}
