<%@ Page Language="C#" Inherits="company_feedback" %>
