namespace Telerik.Polls.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.Polls.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Actions {
            get {
                return ResourceManager.GetString("Actions", resourceCulture);
            }
        }
        
        internal static string ActivePoll {
            get {
                return ResourceManager.GetString("ActivePoll", resourceCulture);
            }
        }
        
        internal static string ActivePolls {
            get {
                return ResourceManager.GetString("ActivePolls", resourceCulture);
            }
        }
        
        internal static string ActivePollsToolTip {
            get {
                return ResourceManager.GetString("ActivePollsToolTip", resourceCulture);
            }
        }
        
        internal static string AddAnAnswer {
            get {
                return ResourceManager.GetString("AddAnAnswer", resourceCulture);
            }
        }
        
        internal static string AddAnswerField {
            get {
                return ResourceManager.GetString("AddAnswerField", resourceCulture);
            }
        }
        
        internal static string AddAQuestion {
            get {
                return ResourceManager.GetString("AddAQuestion", resourceCulture);
            }
        }
        
        internal static string AddNewQuestion {
            get {
                return ResourceManager.GetString("AddNewQuestion", resourceCulture);
            }
        }
        
        internal static string AddPoll {
            get {
                return ResourceManager.GetString("AddPoll", resourceCulture);
            }
        }
        
        internal static string AddPolls {
            get {
                return ResourceManager.GetString("AddPolls", resourceCulture);
            }
        }
        
        internal static string Allow {
            get {
                return ResourceManager.GetString("Allow", resourceCulture);
            }
        }
        
        internal static string AllPolls {
            get {
                return ResourceManager.GetString("AllPolls", resourceCulture);
            }
        }
        
        internal static string AllPollsToolTip {
            get {
                return ResourceManager.GetString("AllPollsToolTip", resourceCulture);
            }
        }
        
        internal static string AnswerDeleteConfirmation {
            get {
                return ResourceManager.GetString("AnswerDeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string AnswerLabel {
            get {
                return ResourceManager.GetString("AnswerLabel", resourceCulture);
            }
        }
        
        internal static string Answers {
            get {
                return ResourceManager.GetString("Answers", resourceCulture);
            }
        }
        
        internal static string AnswersTypeText {
            get {
                return ResourceManager.GetString("AnswersTypeText", resourceCulture);
            }
        }
        
        internal static string ArchivedPolls {
            get {
                return ResourceManager.GetString("ArchivedPolls", resourceCulture);
            }
        }
        
        internal static string AreYouSureDelete {
            get {
                return ResourceManager.GetString("AreYouSureDelete", resourceCulture);
            }
        }
        
        internal static string Author {
            get {
                return ResourceManager.GetString("Author", resourceCulture);
            }
        }
        
        internal static string BackToAllPolls {
            get {
                return ResourceManager.GetString("BackToAllPolls", resourceCulture);
            }
        }
        
        internal static string ButtonText_Description {
            get {
                return ResourceManager.GetString("ButtonText_Description", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CancelAndGoBack {
            get {
                return ResourceManager.GetString("CancelAndGoBack", resourceCulture);
            }
        }
        
        internal static string ChangePermissions {
            get {
                return ResourceManager.GetString("ChangePermissions", resourceCulture);
            }
        }
        
        internal static string ChangesMessage {
            get {
                return ResourceManager.GetString("ChangesMessage", resourceCulture);
            }
        }
        
        internal static string ChartColor {
            get {
                return ResourceManager.GetString("ChartColor", resourceCulture);
            }
        }
        
        internal static string ChartColorAlternateText {
            get {
                return ResourceManager.GetString("ChartColorAlternateText", resourceCulture);
            }
        }
        
        internal static string ChartLabelFormat {
            get {
                return ResourceManager.GetString("ChartLabelFormat", resourceCulture);
            }
        }
        
        internal static string Checkbox {
            get {
                return ResourceManager.GetString("Checkbox", resourceCulture);
            }
        }
        
        internal static string CheckboxesNote {
            get {
                return ResourceManager.GetString("CheckboxesNote", resourceCulture);
            }
        }
        
        internal static string CheckBoxListCssClass_Description {
            get {
                return ResourceManager.GetString("CheckBoxListCssClass_Description", resourceCulture);
            }
        }
        
        internal static string CheckPollsFAQs {
            get {
                return ResourceManager.GetString("CheckPollsFAQs", resourceCulture);
            }
        }
        
        internal static string ClickPollToSelect {
            get {
                return ResourceManager.GetString("ClickPollToSelect", resourceCulture);
            }
        }
        
        internal static string ColorsAlternateHelpText {
            get {
                return ResourceManager.GetString("ColorsAlternateHelpText", resourceCulture);
            }
        }
        
        internal static string CommandPanel_Permissions_Desc {
            get {
                return ResourceManager.GetString("CommandPanel_Permissions_Desc", resourceCulture);
            }
        }
        
        internal static string CommandPanel_PollItems_Desc {
            get {
                return ResourceManager.GetString("CommandPanel_PollItems_Desc", resourceCulture);
            }
        }
        
        internal static string CommandPanel_PollItems_Title {
            get {
                return ResourceManager.GetString("CommandPanel_PollItems_Title", resourceCulture);
            }
        }
        
        internal static string CommandPanel_Title {
            get {
                return ResourceManager.GetString("CommandPanel_Title", resourceCulture);
            }
        }
        
        internal static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        internal static string CreateAPoll {
            get {
                return ResourceManager.GetString("CreateAPoll", resourceCulture);
            }
        }
        
        internal static string CreatePollHeader {
            get {
                return ResourceManager.GetString("CreatePollHeader", resourceCulture);
            }
        }
        
        internal static string CreatePollPar {
            get {
                return ResourceManager.GetString("CreatePollPar", resourceCulture);
            }
        }
        
        internal static string CreateThisPoll {
            get {
                return ResourceManager.GetString("CreateThisPoll", resourceCulture);
            }
        }
        
        internal static string CreateYourFirstPoll {
            get {
                return ResourceManager.GetString("CreateYourFirstPoll", resourceCulture);
            }
        }
        
        internal static string CreateYourFirstPollTooltip {
            get {
                return ResourceManager.GetString("CreateYourFirstPollTooltip", resourceCulture);
            }
        }
        
        internal static string CreationDate {
            get {
                return ResourceManager.GetString("CreationDate", resourceCulture);
            }
        }
        
        internal static string CreationDateFormat {
            get {
                return ResourceManager.GetString("CreationDateFormat", resourceCulture);
            }
        }
        
        internal static string D0000 {
            get {
                return ResourceManager.GetString("D0000", resourceCulture);
            }
        }
        
        internal static string D0001 {
            get {
                return ResourceManager.GetString("D0001", resourceCulture);
            }
        }
        
        internal static string D0002 {
            get {
                return ResourceManager.GetString("D0002", resourceCulture);
            }
        }
        
        internal static string D0003 {
            get {
                return ResourceManager.GetString("D0003", resourceCulture);
            }
        }
        
        internal static string DateCreated {
            get {
                return ResourceManager.GetString("DateCreated", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string DeleteConfirmation {
            get {
                return ResourceManager.GetString("DeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string DeletePoll {
            get {
                return ResourceManager.GetString("DeletePoll", resourceCulture);
            }
        }
        
        internal static string DeleteQuestion {
            get {
                return ResourceManager.GetString("DeleteQuestion", resourceCulture);
            }
        }
        
        internal static string DeleteThisPoll {
            get {
                return ResourceManager.GetString("DeleteThisPoll", resourceCulture);
            }
        }
        
        internal static string DeleteTooltip {
            get {
                return ResourceManager.GetString("DeleteTooltip", resourceCulture);
            }
        }
        
        internal static string Deny {
            get {
                return ResourceManager.GetString("Deny", resourceCulture);
            }
        }
        
        internal static string DropDownList {
            get {
                return ResourceManager.GetString("DropDownList", resourceCulture);
            }
        }
        
        internal static string DropDownListCssClass_Description {
            get {
                return ResourceManager.GetString("DropDownListCssClass_Description", resourceCulture);
            }
        }
        
        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        internal static string EditPoll {
            get {
                return ResourceManager.GetString("EditPoll", resourceCulture);
            }
        }
        
        internal static string EditPolls {
            get {
                return ResourceManager.GetString("EditPolls", resourceCulture);
            }
        }
        
        internal static string EditThisPoll {
            get {
                return ResourceManager.GetString("EditThisPoll", resourceCulture);
            }
        }
        
        internal static string EmptyPollTitle {
            get {
                return ResourceManager.GetString("EmptyPollTitle", resourceCulture);
            }
        }
        
        internal static string ExplorePolls {
            get {
                return ResourceManager.GetString("ExplorePolls", resourceCulture);
            }
        }
        
        internal static string FillAnswerBox {
            get {
                return ResourceManager.GetString("FillAnswerBox", resourceCulture);
            }
        }
        
        internal static string FillQuestionBox {
            get {
                return ResourceManager.GetString("FillQuestionBox", resourceCulture);
            }
        }
        
        internal static string FilterPollsByDate {
            get {
                return ResourceManager.GetString("FilterPollsByDate", resourceCulture);
            }
        }
        
        internal static string Filters {
            get {
                return ResourceManager.GetString("Filters", resourceCulture);
            }
        }
        
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        internal static string FromDate {
            get {
                return ResourceManager.GetString("FromDate", resourceCulture);
            }
        }
        
        internal static string HeaderTitle {
            get {
                return ResourceManager.GetString("HeaderTitle", resourceCulture);
            }
        }
        
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        internal static string InvalidDatePeriod {
            get {
                return ResourceManager.GetString("InvalidDatePeriod", resourceCulture);
            }
        }
        
        internal static string InvalidValue {
            get {
                return ResourceManager.GetString("InvalidValue", resourceCulture);
            }
        }
        
        internal static string IPBlocking_Description {
            get {
                return ResourceManager.GetString("IPBlocking_Description", resourceCulture);
            }
        }
        
        internal static string IPReleaseTimeOut_Description {
            get {
                return ResourceManager.GetString("IPReleaseTimeOut_Description", resourceCulture);
            }
        }
        
        internal static string ItemTemplate_Description {
            get {
                return ResourceManager.GetString("ItemTemplate_Description", resourceCulture);
            }
        }
        
        internal static string LabelFormat {
            get {
                return ResourceManager.GetString("LabelFormat", resourceCulture);
            }
        }
        
        internal static string LimitQuestionMaxSize {
            get {
                return ResourceManager.GetString("LimitQuestionMaxSize", resourceCulture);
            }
        }
        
        internal static string M0000 {
            get {
                return ResourceManager.GetString("M0000", resourceCulture);
            }
        }
        
        internal static string M0001 {
            get {
                return ResourceManager.GetString("M0001", resourceCulture);
            }
        }
        
        internal static string MandatoryFields {
            get {
                return ResourceManager.GetString("MandatoryFields", resourceCulture);
            }
        }
        
        internal static string Modify {
            get {
                return ResourceManager.GetString("Modify", resourceCulture);
            }
        }
        
        internal static string ModuleDescription {
            get {
                return ResourceManager.GetString("ModuleDescription", resourceCulture);
            }
        }
        
        internal static string ModuleTitle {
            get {
                return ResourceManager.GetString("ModuleTitle", resourceCulture);
            }
        }
        
        internal static string MyPolls {
            get {
                return ResourceManager.GetString("MyPolls", resourceCulture);
            }
        }
        
        internal static string MyPolls_Message {
            get {
                return ResourceManager.GetString("MyPolls_Message", resourceCulture);
            }
        }
        
        internal static string MyPollsToolTip {
            get {
                return ResourceManager.GetString("MyPollsToolTip", resourceCulture);
            }
        }
        
        internal static string NewPoll {
            get {
                return ResourceManager.GetString("NewPoll", resourceCulture);
            }
        }
        
        internal static string NoAnswerSelected {
            get {
                return ResourceManager.GetString("NoAnswerSelected", resourceCulture);
            }
        }
        
        internal static string NoItemInChart {
            get {
                return ResourceManager.GetString("NoItemInChart", resourceCulture);
            }
        }
        
        internal static string NoItemsFound_Message {
            get {
                return ResourceManager.GetString("NoItemsFound_Message", resourceCulture);
            }
        }
        
        internal static string NoPermissionsCreate_Message {
            get {
                return ResourceManager.GetString("NoPermissionsCreate_Message", resourceCulture);
            }
        }
        
        internal static string NoPolls {
            get {
                return ResourceManager.GetString("NoPolls", resourceCulture);
            }
        }
        
        internal static string NoPollsCreated {
            get {
                return ResourceManager.GetString("NoPollsCreated", resourceCulture);
            }
        }
        
        internal static string NoPollSelected {
            get {
                return ResourceManager.GetString("NoPollSelected", resourceCulture);
            }
        }
        
        internal static string NotAnswerOrQuestion {
            get {
                return ResourceManager.GetString("NotAnswerOrQuestion", resourceCulture);
            }
        }
        
        internal static string NoVotesSoFar {
            get {
                return ResourceManager.GetString("NoVotesSoFar", resourceCulture);
            }
        }
        
        internal static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        internal static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        internal static string Permissions {
            get {
                return ResourceManager.GetString("Permissions", resourceCulture);
            }
        }
        
        internal static string PermissionsFAQ {
            get {
                return ResourceManager.GetString("PermissionsFAQ", resourceCulture);
            }
        }
        
        internal static string PermissionsFAQText {
            get {
                return ResourceManager.GetString("PermissionsFAQText", resourceCulture);
            }
        }
        
        internal static string PermissionsSavedS {
            get {
                return ResourceManager.GetString("PermissionsSavedS", resourceCulture);
            }
        }
        
        internal static string PermissionsTitle {
            get {
                return ResourceManager.GetString("PermissionsTitle", resourceCulture);
            }
        }
        
        internal static string PermissionsView_Template_Desc {
            get {
                return ResourceManager.GetString("PermissionsView_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PermSaveChanges {
            get {
                return ResourceManager.GetString("PermSaveChanges", resourceCulture);
            }
        }
        
        internal static string PollAddedMessage {
            get {
                return ResourceManager.GetString("PollAddedMessage", resourceCulture);
            }
        }
        
        internal static string PollBox_Description {
            get {
                return ResourceManager.GetString("PollBox_Description", resourceCulture);
            }
        }
        
        internal static string PollBox_DisplayName {
            get {
                return ResourceManager.GetString("PollBox_DisplayName", resourceCulture);
            }
        }
        
        internal static string PollBox_Template_Desc {
            get {
                return ResourceManager.GetString("PollBox_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollBoxValidation {
            get {
                return ResourceManager.GetString("PollBoxValidation", resourceCulture);
            }
        }
        
        internal static string PollChartColor {
            get {
                return ResourceManager.GetString("PollChartColor", resourceCulture);
            }
        }
        
        internal static string PollDeleteMessage {
            get {
                return ResourceManager.GetString("PollDeleteMessage", resourceCulture);
            }
        }
        
        internal static string PollDetails {
            get {
                return ResourceManager.GetString("PollDetails", resourceCulture);
            }
        }
        
        internal static string PollId_Description {
            get {
                return ResourceManager.GetString("PollId_Description", resourceCulture);
            }
        }
        
        internal static string PollItemEdit_Template_Desc {
            get {
                return ResourceManager.GetString("PollItemEdit_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollItemNew_Template_Desc {
            get {
                return ResourceManager.GetString("PollItemNew_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollItemPreview_Template_Desc {
            get {
                return ResourceManager.GetString("PollItemPreview_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollItemsList_Template_Desc {
            get {
                return ResourceManager.GetString("PollItemsList_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollSavedMessage {
            get {
                return ResourceManager.GetString("PollSavedMessage", resourceCulture);
            }
        }
        
        internal static string PollsByDate {
            get {
                return ResourceManager.GetString("PollsByDate", resourceCulture);
            }
        }
        
        internal static string PollsByDate_Message {
            get {
                return ResourceManager.GetString("PollsByDate_Message", resourceCulture);
            }
        }
        
        internal static string PollsCommandPanel_Template_Desc {
            get {
                return ResourceManager.GetString("PollsCommandPanel_Template_Desc", resourceCulture);
            }
        }
        
        internal static string PollSettingsSaved {
            get {
                return ResourceManager.GetString("PollSettingsSaved", resourceCulture);
            }
        }
        
        internal static string PollSettingsTitle {
            get {
                return ResourceManager.GetString("PollSettingsTitle", resourceCulture);
            }
        }
        
        internal static string PollsFAQ {
            get {
                return ResourceManager.GetString("PollsFAQ", resourceCulture);
            }
        }
        
        internal static string PollsFAQText {
            get {
                return ResourceManager.GetString("PollsFAQText", resourceCulture);
            }
        }
        
        internal static string PollsForDate {
            get {
                return ResourceManager.GetString("PollsForDate", resourceCulture);
            }
        }
        
        internal static string PollsForDateToolTip {
            get {
                return ResourceManager.GetString("PollsForDateToolTip", resourceCulture);
            }
        }
        
        internal static string PollsSettings {
            get {
                return ResourceManager.GetString("PollsSettings", resourceCulture);
            }
        }
        
        internal static string PollTitle {
            get {
                return ResourceManager.GetString("PollTitle", resourceCulture);
            }
        }
        
        internal static string PollViews {
            get {
                return ResourceManager.GetString("PollViews", resourceCulture);
            }
        }
        
        internal static string PollVotes {
            get {
                return ResourceManager.GetString("PollVotes", resourceCulture);
            }
        }
        
        internal static string PostsForDate {
            get {
                return ResourceManager.GetString("PostsForDate", resourceCulture);
            }
        }
        
        internal static string ProvideControl {
            get {
                return ResourceManager.GetString("ProvideControl", resourceCulture);
            }
        }
        
        internal static string ProviderName_Description {
            get {
                return ResourceManager.GetString("ProviderName_Description", resourceCulture);
            }
        }
        
        internal static string Published {
            get {
                return ResourceManager.GetString("Published", resourceCulture);
            }
        }
        
        internal static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteConfirmation {
            get {
                return ResourceManager.GetString("QuestionDeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string QuestionExample {
            get {
                return ResourceManager.GetString("QuestionExample", resourceCulture);
            }
        }
        
        internal static string QuestionLabel {
            get {
                return ResourceManager.GetString("QuestionLabel", resourceCulture);
            }
        }
        
        internal static string QuestionMark {
            get {
                return ResourceManager.GetString("QuestionMark", resourceCulture);
            }
        }
        
        internal static string QuestionNote {
            get {
                return ResourceManager.GetString("QuestionNote", resourceCulture);
            }
        }
        
        internal static string QuestionsAndAnswers {
            get {
                return ResourceManager.GetString("QuestionsAndAnswers", resourceCulture);
            }
        }
        
        internal static string QuestionsAndAnswersLabel {
            get {
                return ResourceManager.GetString("QuestionsAndAnswersLabel", resourceCulture);
            }
        }
        
        internal static string RadioButton {
            get {
                return ResourceManager.GetString("RadioButton", resourceCulture);
            }
        }
        
        internal static string RadioButtonListCssClass_Description {
            get {
                return ResourceManager.GetString("RadioButtonListCssClass_Description", resourceCulture);
            }
        }
        
        internal static string RadioButtons {
            get {
                return ResourceManager.GetString("RadioButtons", resourceCulture);
            }
        }
        
        internal static string RedirectionURL_Description {
            get {
                return ResourceManager.GetString("RedirectionURL_Description", resourceCulture);
            }
        }
        
        internal static string ReleaseAllBlockedIPs {
            get {
                return ResourceManager.GetString("ReleaseAllBlockedIPs", resourceCulture);
            }
        }
        
        internal static string ReleaseAllBlockedIPsTooltip {
            get {
                return ResourceManager.GetString("ReleaseAllBlockedIPsTooltip", resourceCulture);
            }
        }
        
        internal static string ReleaseBlockedIps {
            get {
                return ResourceManager.GetString("ReleaseBlockedIps", resourceCulture);
            }
        }
        
        internal static string ReleaseBlockedIps_Message {
            get {
                return ResourceManager.GetString("ReleaseBlockedIps_Message", resourceCulture);
            }
        }
        
        internal static string ReleaseBlockedIpsToolTip {
            get {
                return ResourceManager.GetString("ReleaseBlockedIpsToolTip", resourceCulture);
            }
        }
        
        internal static string ResetVoteCount {
            get {
                return ResourceManager.GetString("ResetVoteCount", resourceCulture);
            }
        }
        
        internal static string ResetVoteCounters {
            get {
                return ResourceManager.GetString("ResetVoteCounters", resourceCulture);
            }
        }
        
        internal static string ResetVoteCounters_Message {
            get {
                return ResourceManager.GetString("ResetVoteCounters_Message", resourceCulture);
            }
        }
        
        internal static string ResetVoteCountersToolTip {
            get {
                return ResourceManager.GetString("ResetVoteCountersToolTip", resourceCulture);
            }
        }
        
        internal static string ResetVoteCountTooltip {
            get {
                return ResourceManager.GetString("ResetVoteCountTooltip", resourceCulture);
            }
        }
        
        internal static string Results {
            get {
                return ResourceManager.GetString("Results", resourceCulture);
            }
        }
        
        internal static string ResultsBox_Desc {
            get {
                return ResourceManager.GetString("ResultsBox_Desc", resourceCulture);
            }
        }
        
        internal static string ResultsBox_Description {
            get {
                return ResourceManager.GetString("ResultsBox_Description", resourceCulture);
            }
        }
        
        internal static string ResultsBox_Template_Desc {
            get {
                return ResourceManager.GetString("ResultsBox_Template_Desc", resourceCulture);
            }
        }
        
        internal static string ResultsViews {
            get {
                return ResourceManager.GetString("ResultsViews", resourceCulture);
            }
        }
        
        internal static string Rights_Create {
            get {
                return ResourceManager.GetString("Rights_Create", resourceCulture);
            }
        }
        
        internal static string Rights_Delete {
            get {
                return ResourceManager.GetString("Rights_Delete", resourceCulture);
            }
        }
        
        internal static string Rights_ManagePermissions {
            get {
                return ResourceManager.GetString("Rights_ManagePermissions", resourceCulture);
            }
        }
        
        internal static string Rights_Modify {
            get {
                return ResourceManager.GetString("Rights_Modify", resourceCulture);
            }
        }
        
        internal static string Rights_Read {
            get {
                return ResourceManager.GetString("Rights_Read", resourceCulture);
            }
        }
        
        internal static string SaveBeforeSelectingAnotherRole {
            get {
                return ResourceManager.GetString("SaveBeforeSelectingAnotherRole", resourceCulture);
            }
        }
        
        internal static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        internal static string SavePermissions {
            get {
                return ResourceManager.GetString("SavePermissions", resourceCulture);
            }
        }
        
        internal static string SavePoll {
            get {
                return ResourceManager.GetString("SavePoll", resourceCulture);
            }
        }
        
        internal static string SelectARole {
            get {
                return ResourceManager.GetString("SelectARole", resourceCulture);
            }
        }
        
        internal static string SelectPoll {
            get {
                return ResourceManager.GetString("SelectPoll", resourceCulture);
            }
        }
        
        internal static string SelectPollForEdit {
            get {
                return ResourceManager.GetString("SelectPollForEdit", resourceCulture);
            }
        }
        
        internal static string SetPermissionsForThePollsModule {
            get {
                return ResourceManager.GetString("SetPermissionsForThePollsModule", resourceCulture);
            }
        }
        
        internal static string SetPermissionsForThisRole {
            get {
                return ResourceManager.GetString("SetPermissionsForThisRole", resourceCulture);
            }
        }
        
        internal static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        internal static string ShowResultsLink_Description {
            get {
                return ResourceManager.GetString("ShowResultsLink_Description", resourceCulture);
            }
        }
        
        internal static string ShowTitle_Description {
            get {
                return ResourceManager.GetString("ShowTitle_Description", resourceCulture);
            }
        }
        
        internal static string ShowTotalVotesPreview_Description {
            get {
                return ResourceManager.GetString("ShowTotalVotesPreview_Description", resourceCulture);
            }
        }
        
        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        internal static string TemplatePath_Description {
            get {
                return ResourceManager.GetString("TemplatePath_Description", resourceCulture);
            }
        }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        internal static string TitleEmpty {
            get {
                return ResourceManager.GetString("TitleEmpty", resourceCulture);
            }
        }
        
        internal static string TitleGrid {
            get {
                return ResourceManager.GetString("TitleGrid", resourceCulture);
            }
        }
        
        internal static string TitleNote {
            get {
                return ResourceManager.GetString("TitleNote", resourceCulture);
            }
        }
        
        internal static string TitleToolTip {
            get {
                return ResourceManager.GetString("TitleToolTip", resourceCulture);
            }
        }
        
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        internal static string ToDate {
            get {
                return ResourceManager.GetString("ToDate", resourceCulture);
            }
        }
        
        internal static string TotalOfVoters {
            get {
                return ResourceManager.GetString("TotalOfVoters", resourceCulture);
            }
        }
        
        internal static string TotalOfVotersToolTip {
            get {
                return ResourceManager.GetString("TotalOfVotersToolTip", resourceCulture);
            }
        }
        
        internal static string TotalOfVotesToolTip {
            get {
                return ResourceManager.GetString("TotalOfVotesToolTip", resourceCulture);
            }
        }
        
        internal static string TotalVoters {
            get {
                return ResourceManager.GetString("TotalVoters", resourceCulture);
            }
        }
        
        internal static string TotalVotersText_Description {
            get {
                return ResourceManager.GetString("TotalVotersText_Description", resourceCulture);
            }
        }
        
        internal static string TotalVotes {
            get {
                return ResourceManager.GetString("TotalVotes", resourceCulture);
            }
        }
        
        internal static string TypeOfAnswers {
            get {
                return ResourceManager.GetString("TypeOfAnswers", resourceCulture);
            }
        }
        
        internal static string TypeOfAnswersHelpAlternateText {
            get {
                return ResourceManager.GetString("TypeOfAnswersHelpAlternateText", resourceCulture);
            }
        }
        
        internal static string TypeOfAnswersNote {
            get {
                return ResourceManager.GetString("TypeOfAnswersNote", resourceCulture);
            }
        }
        
        internal static string TypeYourAnswer {
            get {
                return ResourceManager.GetString("TypeYourAnswer", resourceCulture);
            }
        }
        
        internal static string UnsavedChanges {
            get {
                return ResourceManager.GetString("UnsavedChanges", resourceCulture);
            }
        }
        
        internal static string Validation_Description {
            get {
                return ResourceManager.GetString("Validation_Description", resourceCulture);
            }
        }
        
        internal static string View {
            get {
                return ResourceManager.GetString("View", resourceCulture);
            }
        }
        
        internal static string ViewPoll {
            get {
                return ResourceManager.GetString("ViewPoll", resourceCulture);
            }
        }
        
        internal static string Vote {
            get {
                return ResourceManager.GetString("Vote", resourceCulture);
            }
        }
        
        internal static string Voters {
            get {
                return ResourceManager.GetString("Voters", resourceCulture);
            }
        }
        
        internal static string Votes {
            get {
                return ResourceManager.GetString("Votes", resourceCulture);
            }
        }
        
        internal static string WelcomeHeader {
            get {
                return ResourceManager.GetString("WelcomeHeader", resourceCulture);
            }
        }
        
        internal static string WelcomeText {
            get {
                return ResourceManager.GetString("WelcomeText", resourceCulture);
            }
        }
        
        internal static string WhatIsPollHeader {
            get {
                return ResourceManager.GetString("WhatIsPollHeader", resourceCulture);
            }
        }
        
        internal static string WhatIsPollPar {
            get {
                return ResourceManager.GetString("WhatIsPollPar", resourceCulture);
            }
        }
    }
}
