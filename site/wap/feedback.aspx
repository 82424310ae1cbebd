<%@ Page Language="C#" Inherits="wap_company_feedback" %>
