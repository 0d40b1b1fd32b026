-- Company, page access and global settings, read by the shared classes and the sign-in.
create table tbl_master_company (
  cmp_internalId varchar(20) primary key,
  cmp_Name varchar(100) not null
);
create table tbl_master_PageAccess (
  PageAccess_UserID int not null,
  PageAccess_Url varchar(200) not null,
  primary key (PageAccess_UserID, PageAccess_Url)
);
create table Config_GlobalSettings (
  GlobalSettings_SegmentID int not null,
  GlobalSettings_Name varchar(50) not null,
  GlobalSettings_Value varchar(100),
  primary key (GlobalSettings_SegmentID, GlobalSettings_Name)
);
-- 1 where the setting is 1 for the segment, else 0
create function GetGlobalSettingsValue(segment text, setting text) returns int language sql stable as $$
  select coalesce((select GlobalSettings_Value::int from Config_GlobalSettings
                   where GlobalSettings_SegmentID = segment::int and GlobalSettings_Name = setting), 0)
$$;

insert into tbl_master_company values ('COR0000001', 'Ashoka Securities Ltd'), ('COR0000002', 'Kaveri Commodities Ltd');
insert into tbl_master_PageAccess values
  (1, 'EVDALOR/import_MarexMargin.aspx'), (1, 'EVDALOR/import_dpslips.aspx'),
  (1, 'REPORT_ASPX/management/GenerateDematCharges.aspx'), (1, 'REPORT_ASPX/management/NseSLBMRates.aspx'),
  (1, 'web/ClosingRates/frm_INEXClosingRates.aspx'), (1, 'REPORT_ASPX/management/frmFundFilesIINX.aspx'),
  (1, 'SPOn/management/master/frmNsdlClients_Main.aspx'), (1, 'management/DISPORDER/DpChargeHeads.aspx'),
  (1, 'management/DPAccount/general.aspx'), (1, 'web/GARROLIN/management/brkgchangeCM.aspx');
insert into Config_GlobalSettings values (1, 'GS_DEBUGSTATE', '0');
