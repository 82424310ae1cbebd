<%@ Page Language="C#" Inherits="wap_show" %>
